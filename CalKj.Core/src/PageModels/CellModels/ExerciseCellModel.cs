/*
 * Image cell that also tracks an exercise duration in minutes, notifying listeners only when the
 * number changes, for example from 30 to 45.
 */
namespace CalKj.Core.PageModels.CellModels
{
    public class ExerciseCellModel : ImageCellModel
    {
        private int _exerciseTimeInMinutes;

        public int ExerciseTimeInMinutes
        {
            get => _exerciseTimeInMinutes;
            set
            {
                if (_exerciseTimeInMinutes == value)
                {
                    return;
                }

                _exerciseTimeInMinutes = value;
                OnPropertyChanged();
            }
        }
    }
}
