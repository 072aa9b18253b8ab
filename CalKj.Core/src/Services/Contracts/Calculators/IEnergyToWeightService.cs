/*
 * Converts an energy amount given in kilojoules into a weight in grams.
 */
using CalKj.Core.Models;

namespace CalKj.Core.Services.Contracts.Calculators
{
    public interface IEnergyToWeightService
    {
        double CalculateGrams(double kiloJoules);
    }
}
