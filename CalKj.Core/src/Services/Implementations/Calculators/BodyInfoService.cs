/*
 * Turns a user profile into body statistics: BMI, weight category, daily energy burn, ideal weight
 * range and heart-rate zones. CalculateBodyInformation stores the profile and checks it with
 * Validate. It then runs CalculateVariables, which fills the private working fields (heights,
 * weights, height squared in metres, age) that every later step reads. The later steps fill one
 * BodyInfo in a fixed order, and the category step reads the BMI set just before it. A failed
 * check or any exception gives a null result rather than a thrown error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts.Calculators;

namespace CalKj.Core.Services.Implementations.Calculators
{
	public class BodyInfoService : IBodyInfoService
	{
		private BodyInfo _bodyInfo;

		// Workings
		private int _ageInYears;
		/// <summary>
		/// Height and weight are kept in both units because BMI and the ideal weight range use
		/// metric values while the daily burn formula uses pounds and inches.
		/// </summary>
		private double _heightInCms;
		private double _heightInInches;
		private double _weightInKilos;
		private double _weightInPounds;
		private double _heightSquared;
		private Profile _profile;

		public Task<BodyInfo> CalculateBodyInformation(Profile profile, CancellationToken cancellationToken = default)
		{
			using (new PerfTimerLogger(nameof(CalculateBodyInformation)))
			{
				try
				{
					_profile = profile;
					// Validate reads _profile, so the profile must be stored first. A missing
					// gender, birth date, weight or height returns null before any BodyInfo is
					// built, and a null profile throws inside Validate and ends in the catch
					// below.
					if (!Validate())
					{
						return Task.FromResult<BodyInfo>(null);
					}

					// A new BodyInfo is made on each call so that no values from an earlier
					// profile are carried over.
					_bodyInfo = new BodyInfo();
					CalculateVariables();

					CalculateBMI();
					CalculateWeightCategory();
					CalculateBMR();
					CalculateIdealWeightRange();
					CalculateHeartRates();
					return Task.FromResult(_bodyInfo);
				}
				catch (Exception e)
				{
					Logging.Log(e);
				}

				return Task.FromResult<BodyInfo>(null);
			}
		}

		public bool Validate()
		{
			if (!_profile.Gender.HasValue) { return false; }
			if (!_profile.DateOfBirth.HasValue) { return false; }
			if (!_profile.Weight.HasValue) { return false; }
			if (!_profile.Height.HasValue) { return false; }

			return true;
		}

		private void CalculateVariables()
		{
			if (_profile.HeightUoM.Value == UnitOfMeasurement.Imperial)
			{
				_heightInInches = _profile.Height.Value;
				// Only the derived unit is rounded to a whole number; the value the user entered
				// keeps its decimals.
				_heightInCms = (int) Math.Round((_profile.Height.Value * Helpers.Constants.CentimetersInInch), 0);
			}
			else
			{
				_heightInCms = _profile.Height.Value;
				_heightInInches = (int) Math.Round((_profile.Height.Value / Helpers.Constants.CentimetersInInch), 0);
			}

			if (_profile.WeightUoM.Value == UnitOfMeasurement.Imperial)
			{
				_weightInPounds = _profile.Weight.Value;
				_weightInKilos = (int) Math.Round((_profile.Weight.Value / Helpers.Constants.PoundsInKilogram), 0);
			}
			else
			{
				_weightInKilos = _profile.Weight.Value;
				_weightInPounds = (int) Math.Round((_profile.Weight.Value * Helpers.Constants.PoundsInKilogram), 0);
			}

			// Height squared in metres is shared by the BMI and the ideal weight range; 175 cm
			// gives 1.75 × 1.75 = 3.0625.
			var metres = (float) _heightInCms / 100f;
			_heightSquared = metres * metres;
			_ageInYears = _profile.DateOfBirth.Value.GetAgeFromDob();
		}

		private void CalculateBMI()
		{
			// Weight in kilos is divided by height squared and kept to four decimal places by the
			// ×10, round to 3, ÷10 steps; 70 kg at 3.0625 gives 22.8571.
			_bodyInfo.BodyMassIndex = (float) (Math.Round(_weightInKilos / _heightSquared * 10d, 3) / 10d);
		}

		private void CalculateWeightCategory()
		{
			// The ranges run from low to high and meet without gaps: below 18, 18 up to 20, 20 to
			// 25 inclusive, above 25 to 28, above 28 up to 30, and 30 or more. For example,
			// 22.8571 lands in HealthyWeight.
			if (_bodyInfo.BodyMassIndex < 18)
			{
				_bodyInfo.WeightCategory = WeightCategory.VeryUnderWeight;
				return;
			}

			if (_bodyInfo.BodyMassIndex >= 18 && _bodyInfo.BodyMassIndex < 20)
			{
				_bodyInfo.WeightCategory = WeightCategory.UnderWeight;
				return;
			}

			if (_bodyInfo.BodyMassIndex >= 20 && _bodyInfo.BodyMassIndex <= 25)
			{
				_bodyInfo.WeightCategory = WeightCategory.HealthyWeight;
				return;
			}

			if (_bodyInfo.BodyMassIndex > 25 && _bodyInfo.BodyMassIndex <= 28)
			{
				_bodyInfo.WeightCategory = WeightCategory.LittleOverWeight;
				return;
			}

			if (_bodyInfo.BodyMassIndex > 28 && _bodyInfo.BodyMassIndex < 30)
			{
				_bodyInfo.WeightCategory = WeightCategory.OverWeight;
				return;
			}

			if (_bodyInfo.BodyMassIndex >= 30)
			{
				_bodyInfo.WeightCategory = WeightCategory.Obese;
			}
		}

		private void CalculateBMR()
		{
			double result;
			// The formula uses pounds, inches and whole years, with separate constants for each
			// gender, and any gender other than Male takes the second formula. For example, a male
			// of 154 lb, 69 in and 40 years gives 66 + 959.42 + 876.3 − 272 = 1629.72, which is
			// stored as 1630.
			if (_profile.Gender.Value == Gender.Male)
			{
				result = 66 + (6.23 * _weightInPounds) + (12.7 * _heightInInches) - (6.8 * _ageInYears);
			}
			else
			{
				result = 655 + (4.35 * _weightInPounds) + (4.7 * _heightInInches) - (4.7 * _ageInYears);
			}

			_bodyInfo.CaloriesBurnedDaily = (int) Math.Round(result, 0);
			// The kilojoule figure scales the unrounded result, not the rounded calorie count.
			_bodyInfo.KiloJoulesBurnedDaily = (int) Math.Round(result * Helpers.Constants.JoulesInCalorie, 0);
		}

		private void CalculateIdealWeightRange()
		{
			// 20 = LOW  https://www.nhs.uk/chq/pages/1013.aspx?categoryid=57
			// 25 = HIGH https://www.cdc.gov/healthyweight/assessing/bmi/adult_bmi/index.html
			const double lowAmount = 20D;
			const double highAmount = 25D;

			// This inverts BMI = kg / m² to find the weight at BMI 20 and at BMI 25 for this
			// height; at 1.75 m that gives 61.25 → 61 kg and 76.5625 → 77 kg.
			var lowresult = lowAmount * _heightSquared;
			var highResult = highAmount * _heightSquared;

			_bodyInfo.LowIdealWeightMetric = (int) Math.Round(lowresult, 0);
			_bodyInfo.HighIdealWeightMetric = (int) Math.Round(highResult, 0);

			// The pound values are converted from the unrounded kilo results.
			_bodyInfo.LowIdealWeightImperial = (int) Math.Round(lowresult * Helpers.Constants.PoundsInKilogram, 0);
			_bodyInfo.HighIdealWeightImperial = (int) Math.Round(highResult * Helpers.Constants.PoundsInKilogram, 0);
		}

		private void CalculateHeartRates()
		{
			// Maximum heart rate comes from age and is rounded to a whole beat, and each zone is a
			// fraction of that rounded maximum. For example, age 40 gives 178.4 → 178, which puts
			// the anaerobic zone at 144 to 160.
			var max = _bodyInfo.HeartRates.Max = (int) Math.Round(205.8 - (0.685 * _ageInYears));

			_bodyInfo.HeartRates.AnaerobicMin = (int) Math.Round(max * 0.81);
			_bodyInfo.HeartRates.AnaerobicMax = (int) Math.Round(max * 0.9);

			_bodyInfo.HeartRates.IntervalTrainingMin = (int) Math.Round(max * 0.71);
			_bodyInfo.HeartRates.IntervalTrainingMax = (int) Math.Round(max * 0.8);

			_bodyInfo.HeartRates.AerobicMin = (int) Math.Round(max * 0.61);
			_bodyInfo.HeartRates.AerobicMax = (int) Math.Round(max * 0.7);

			_bodyInfo.HeartRates.WeightLossMin = (int) Math.Round(max * 0.51);
			_bodyInfo.HeartRates.WeightLossMax = (int) Math.Round(max * 0.6);
		}
	}
}
