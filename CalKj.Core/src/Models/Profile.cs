/*
 * A bindable user profile whose measurement and choice fields are nullable, so an unset value
 * stays distinct from zero or the first enum member. Each setter compares with the current value,
 * returns early when they are equal and otherwise raises a change notification. IsValid decides
 * whether enough has been filled in. It checks gender, date of birth, weight, height and favourite
 * exercise name. WeightUoM, HeightUoM and FitnessLevel can still be null on a profile that passes.
 */
using System;
using CalKj.Core.Extensions;

namespace CalKj.Core.Models
{
    public class Profile : BaseDataObject
    {
        private Gender? _gender;

        public Gender? Gender
        {
            get { return _gender; }
            set
            {
                // Equals(object, object) boxes both values, so null equals null and setting null
                // twice raises no notification.
                if (Equals(Gender, value)) return;
                _gender = value;
                OnPropertyChanged();
            }
        }

        private DateTime? _dateOfBirth;

        public DateTime? DateOfBirth
        {
            get { return _dateOfBirth; }
            set
            {
                // Nullable.Equals treats two nulls as equal and null versus a value as different,
                // so clearing a set date notifies.
                if (Nullable.Equals(DateOfBirth, value)) return;
                _dateOfBirth = value;
                OnPropertyChanged();
            }
        }

        private double? _weight;

        public double? Weight
        {
            get { return _weight; }
            set
            {
                // Exact double equality, so 70.0 to 70.0001 counts as a change.
                if (Nullable.Equals(Weight, value)) return;
                _weight = value;
                OnPropertyChanged();
            }
        }

        private UnitOfMeasurement? _weightUoM;

        public UnitOfMeasurement? WeightUoM
        {
            get { return _weightUoM; }
            set
            {
                if (Equals(WeightUoM, value)) return;
                _weightUoM = value;
                OnPropertyChanged();
            }
        }

        private double? _height;

        public double? Height
        {
            get { return _height; }
            set
            {
                if (Nullable.Equals(Height, value)) return;
                _height = value;
                OnPropertyChanged();
            }
        }

        private UnitOfMeasurement? _heightUoM;

        public UnitOfMeasurement? HeightUoM
        {
            get { return _heightUoM; }
            set
            {
                if (Equals(HeightUoM, value)) return;
                _heightUoM = value;
                OnPropertyChanged();
            }
        }

        private FitnessLevel? _fitnessLevel;

        public FitnessLevel? FitnessLevel
        {
            get { return _fitnessLevel; }
            set
            {
                if (Equals(FitnessLevel, value)) return;
                _fitnessLevel = value;
                OnPropertyChanged();
            }
        }

        private string _favouriteExerciseName;

        public string FavouriteExerciseName
        {
            get { return _favouriteExerciseName; }
            set
            {
                if (string.Equals(_favouriteExerciseName, value, StringComparison.Ordinal)) return;
                _favouriteExerciseName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns false at the first missing value in the order shown, e.g. a profile with
        /// everything set but an empty FavouriteExerciseName fails.
        /// </summary>
        public bool IsValid()
        {
            if (Gender == null) return false;
            if (DateOfBirth == null) return false;
            if (Weight == null) return false;
            if (Height == null) return false;
            // The name is judged by IsNullOrEmpty, so an empty name fails the same way as null.
            if (FavouriteExerciseName.IsNullOrEmpty()) return false;
            return true;
        }
    }
}
