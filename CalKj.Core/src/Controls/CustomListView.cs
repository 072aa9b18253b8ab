/*
 * A ListView that clears its own selection each time a row with an item is tapped, and carries a
 * highlight color property that raises PropertyChanged only when its value actually changes.
 */
using Xamarin.Forms;

namespace CalKj.Core.Controls
{
    public class CustomListView : ListView
    {
        public CustomListView()
        {
            this.ItemTapped += CustomListView_ItemTapped;
        }

        Color _selectedCellHighlightColor;
        public Color SelectedCellHighlightColor
        {
            get => _selectedCellHighlightColor;
            set
            {
                if (_selectedCellHighlightColor == value)
                    return;

                _selectedCellHighlightColor = value;
                OnPropertyChanged(nameof(SelectedCellHighlightColor));
            }

        }

        void CustomListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps without an item leave the selection unchanged.
            if (e.Item == null) return;
            ((ListView)sender).SelectedItem = null; //de-select the row
        }
    }
}
