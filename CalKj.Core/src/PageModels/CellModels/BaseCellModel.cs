/*
 * Base view model for list cells: label text, a detail flag defaulting to true, and a tap action.
 * Setters raise a change only when the value actually differs.
 */
using System;
using CalKj.Core.Helpers;

namespace CalKj.Core.PageModels.CellModels
{
    public class BaseCellModel : ObservableObject
    {
        private string _text;
        private bool _showDetail = true;
        private Action _tapped;

        public string Text
        {
            get => _text;
            set
            {
                // Ordinal comparison, so a case-only change still counts as a new value and
                // notifies.
                if (string.Equals(_text, value, StringComparison.Ordinal))
                {
                    return;
                }

                _text = value;
                OnPropertyChanged();
            }
        }

        public bool ShowDetail
        {
            get => _showDetail;
            set
            {
                if (_showDetail == value)
                {
                    return;
                }

                _showDetail = value;
                OnPropertyChanged();
            }
        }

        public Action Tapped
        {
            get => _tapped;
            set
            {
                // Under delegate equality, a lambda with a different target or method replaces the
                // action, while an equal delegate is ignored.
                if (Equals(_tapped, value))
                {
                    return;
                }

                _tapped = value;
                OnPropertyChanged();
            }
        }
    }
}
