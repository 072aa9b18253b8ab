/*
 * Relates energy to exercise time for a profile's body weight, in both directions.
 * CalculateExercise works out how many minutes of an exercise burn a given amount and writes a
 * localised sentence onto the ExerciseItem passed in. CalculateEnergyFromExercise turns minutes of
 * exercise into a formatted energy string. Both need the Plus setting and a profile weight,
 * convert metric weight to pounds, and treat ExerciseValue times pounds as the burn per minute.
 */
using System;
using System.Threading.Tasks;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts.Calculators;

namespace CalKj.Core.Services.Implementations.Calculators
{
	public class ExerciseCalculationService : IExerciseCalculationService
	{
		public Task<ExerciseItem> CalculateExercise(
			Profile profile,
			double kiloJoules,
			ExerciseItem exercise
			)
		{
			if (exercise == null)
			{
				throw new ArgumentException($"{nameof(exercise)} parameter cannot be null");
			}

			if (profile == null)
			{
				throw new ArgumentException($"{nameof(profile)} parameter cannot be null");
			}

			double weightInPounds = 0;

			// Without Plus or a weight, the text shows ?? in place of the minutes and the rest of
			// the item is left as it was.
			if (!Settings.HasPurchasedPlus || !profile.Weight.HasValue)
			{
				exercise.ResultText = Resources.AppText.ResultTextToExercise.FormatWith("??", exercise.LocalisedDescription);
				return Task.FromResult(exercise);
			}

			weightInPounds = profile.Weight.Value;
			if (profile.WeightUoM.Value == UnitOfMeasurement.Metric)
			{
				weightInPounds = profile.Weight.Value * Helpers.Constants.PoundsInKilogram;
			}

			// The energy is divided by the burn per minute; for example, if kiloJoules /
			// JoulesInCalorie is 300 and ExerciseValue × pounds is 7.5, minutes is 40.
			var minutes = kiloJoules / Helpers.Constants.JoulesInCalorie / (exercise.ExerciseValue * weightInPounds);
			var result = (int) Math.Round(minutes, 0);
			exercise.TimeExercisingInMinutes = result;
			if (minutes <= 0)
			{
				exercise.ResultText = "";
				exercise.IsBlank = true;
			}
			else
			{
				exercise.IsBlank = false;

				// This test uses the unrounded minutes, so 0.7, which rounds to 1, still reads as
				// under a minute.
				if (minutes < 1)
				{
					exercise.ResultText = Resources.AppText.ResultTextToExerciseUnderMinute.FormatWith(exercise.LocalisedDescription);
				}
				else if (result == 1)
				{
					exercise.ResultText = Resources.AppText.ResultTextToExerciseOneMinute.FormatWith(exercise.LocalisedDescription);
				}
				else if (result > 60)
				{
					// Hours are shown only above 60 minutes. For example, 125 gives 2 hours 5
					// minutes and 120 gives the hours-only text. Values from 61 to 119 take the
					// one-hour text, and exactly 60 falls through to the plain minutes text.
					var resultHours = result / 60;
					double resultMins = result % 60;
					if (resultMins < 1)
					{
						exercise.ResultText = Resources.AppText.ResultTextToExerciseHoursOnly.FormatWith(resultHours, exercise.LocalisedDescription);
					}
					else if (resultHours == 1)
					{
						exercise.ResultText = Resources.AppText.ResultTextToExerciseOneHourAndMins.FormatWith(resultMins, exercise.LocalisedDescription);
					}
					else
					{
						exercise.ResultText = Resources.AppText.ResultTextToExerciseHoursAndMins.FormatWith(resultHours, resultMins, exercise.LocalisedDescription);
					}
				}
				else
				{
					exercise.ResultText = Resources.AppText.ResultTextToExercise.FormatWith(result, exercise.LocalisedDescription);
				}
			}

			return Task.FromResult(exercise);
		}

		public Task<string> CalculateEnergyFromExercise(
			Profile profile,
			int minutes,
			ExerciseItem exercise,
			ConversionDirection conversionDirection)
		{
			if (exercise == null)
			{
				throw new ArgumentException($"{nameof(exercise)} parameter cannot be null");
			}

			if (profile == null)
			{
				throw new ArgumentException($"{nameof(profile)} parameter cannot be null");
			}

			double weightInPounds = 0;

			// The Plus check comes first, so a user without Plus sees that message even when the
			// profile is incomplete.
			if (!Settings.HasPurchasedPlus)
			{
				return Task.FromResult("?? - Get plus to reveal");
			}

			if (!profile.Weight.HasValue)
			{
				return Task.FromResult("Please ensure profile is complete");
			}

			if (profile.Weight.HasValue)
			{
				weightInPounds = profile.Weight.Value;
			}

			if (profile.WeightUoM.Value == UnitOfMeasurement.Metric)
			{
				if (profile.Weight.HasValue)
				{
					weightInPounds = profile.Weight.Value * Helpers.Constants.PoundsInKilogram;
				}
			}

			// Calories burned are the burn per minute times the minutes, for example 7.5 × 30 =
			// 225.
			var result = (exercise.ExerciseValue * weightInPounds * minutes);

			// KiloJoulesToCalories multiplies by JoulesInCalorie and labels the result kJs, while
			// any other direction keeps the figure labelled Cal. The N format adds group
			// separators and shows DecimalPlaceRounding decimals.
			if (conversionDirection == ConversionDirection.KiloJoulesToCalories)
			{
				var calToKj = result * Helpers.Constants.JoulesInCalorie;
				return Task.FromResult($"{calToKj.ToString("N" + Helpers.Constants.DecimalPlaceRounding)} kJs");
			}

			return Task.FromResult($"{result.ToString("N" + Helpers.Constants.DecimalPlaceRounding)} Cal");
		}
	}
}
