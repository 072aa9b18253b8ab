/*
 * Converts an energy amount between kilojoules and calories in the given direction,
 * asynchronously.
 */
using System.Threading.Tasks;
using CalKj.Core.Models;

namespace CalKj.Core.Services.Contracts.Calculators
{
    public interface IEnergyCalculationService
    {
        Task<EnergyConversionResult> Calculate(double value, ConversionDirection direction);
    }
}
