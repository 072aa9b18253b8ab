/*
 * Converts an energy amount between kilojoules and calories and builds a two-decimal sentence
 * describing the conversion. It also attaches a food whose calorie range contains the amount,
 * found through the food repository.
 */
using System.Threading.Tasks;
using CalKj.Core.Extensions;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts.Calculators;
using CalKj.Core.Services.Contracts.Data;

namespace CalKj.Core.Services.Implementations.Calculators
{
	public class EnergyCalculationService : IEnergyCalculationService
	{
		private readonly IFoodRepository _foodRepo;

		public EnergyCalculationService(IFoodRepository foodRepo)
		{
			_foodRepo = foodRepo;
		}

		public async Task<EnergyConversionResult> Calculate(double value, ConversionDirection direction)
		{
			var result = new EnergyConversionResult();

			// Both fields are always filled, and Result holds whichever side is the converted one.
			if (direction == ConversionDirection.KiloJoulesToCalories)
			{
				result.KiloJoules = value;
				result.Calories = (value / Helpers.Constants.JoulesInCalorie);
				result.Result = result.Calories;
			}
			else
			{
				result.Calories = value;
				result.KiloJoules = value * Helpers.Constants.JoulesInCalorie;
				result.Result = result.KiloJoules;
			}

			result.ResultText = GetResultText(value, result.Result, direction);

			// The food lookup uses calories whichever way the conversion went, cut to a whole
			// number by the int cast, so 250.7 Cal searches for 250. Repository errors pass on to
			// the caller.
			result.ComparisonFoodResult = await _foodRepo.GetMatchingFood((int) result.Calories);

			return result;
		}

		private string GetResultText(double originalValue, double convertedValue, ConversionDirection direction)
		{
			if (direction == ConversionDirection.CaloriesToKilojoules)
			{
				// The f2 format fixes two decimals, so 250.7 appears as 250.70.
				return Resources.AppText.CalEqualsKjText.FormatWith(originalValue.ToString("f2"), convertedValue.ToString("f2"));
			}
			return Resources.AppText.KjEqualsCalText.FormatWith(originalValue.ToString("f2"), convertedValue.ToString("f2"));
		}
	}
}
