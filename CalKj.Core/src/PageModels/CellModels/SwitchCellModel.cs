/*
 * Cell model with a toggle that reports each real change of its state to an optional callback,
 * alongside an icon visibility flag that defaults to true.
 */
using System;
using CalKj.Core.Helpers;

namespace CalKj.Core.PageModels.CellModels
{

    public class SwitchCellModel : ImageCellModel
    {
        private bool _showImage = true;
        private bool _isToggled;
        private Action<bool> _onToggled;

        public bool ShowImage
        {
            get => _showImage;
            set
            {
                if (_showImage == value)
                {
                    return;
                }

                _showImage = value;
                OnPropertyChanged();
            }
        }

        public bool IsToggled
        {
            get => _isToggled;
            set
            {

                // Returning early here keeps OnToggled from firing when the same state is set
                // again. The callback runs after the value is stored, so it sees the new value.
                if (_isToggled == value)
                {
                    return;
                }

                SetProperty(ref _isToggled, value);

                OnToggled?.Invoke(value);
            }
        }

        public Action<bool> OnToggled
        {
            get => _onToggled;
            set
            {
                if (Equals(OnToggled, value))
                {
                    return;
                }

                _onToggled = value;
                OnPropertyChanged();
            }
        }
    }
}
