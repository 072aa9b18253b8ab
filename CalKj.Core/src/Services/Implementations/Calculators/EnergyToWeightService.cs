/*
 * Converts kilojoules to grams by dividing by the KiloJoulesInGram constant.
 */
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts.Calculators;

namespace CalKj.Core.Services.Implementations.Calculators
{
	public class EnergyToWeightService : IEnergyToWeightService
	{
		public double CalculateGrams(double kiloJoules) => kiloJoules / Helpers.Constants.KiloJoulesInGram;
	}
}
