/*
 * Supplies the main menu's entries and turns a tapped entry into a request to show that page in
 * the detail area. Init needs a delegate taking a page model type and a title, keeps it, and
 * builds the fixed list of five entries. Setting SelectedItem runs the entry's own tap action,
 * passes its type and text to the stored delegate, and then clears the selection.
 */
using System;
using System.Collections.ObjectModel;
using CalKj.Core.PageModels.CellModels;
using CalKj.Core.PageModels.Parameters;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts.Data;
using CalKj.Core.Utilities;
using Xamarin.Forms;

namespace CalKj.Core.PageModels
{
  public class MainMenuPageModel : BasePageModel
  {
    /// <summary>
    /// Called with the page model type and the entry text; null until Init succeeds, and it is
    /// invoked null-safely.
    /// </summary>
    private Action<Type,string> _updateDetailViewMethod;

    private ObservableCollection<ImageCellModel> _menuItems;
    public ObservableCollection<ImageCellModel> MenuItems
    {
      get => _menuItems;
      set
      {
        if (Equals(MenuItems, value))
          return;

        _menuItems = value;
        RaisePropertyChanged();
      }
    }

    public override void Init(object initData)
    {
      try
      {
        base.Init(initData);

        // The exception is caught by the catch below and only logged, so with any other initData
        // the menu stays without items.
        if (initData is Action<Type, string> == false)
          throw new ArgumentException("Expected MasterDetailPage reference to be passed as initData");

        _updateDetailViewMethod = initData as Action<Type,string>;

        // Each entry's CommandParameter is the page model type that the SelectedItem setter passes
        // on to the detail view.
        MenuItems = new ObservableCollection<ImageCellModel>()
        {
          new ImageCellModel() { Image = "calculator.png", Text = AppText.Calculator, CommandParameter=typeof(CalculatorPageModel), ShowDetail=false},
          new ImageCellModel() { Image = "calculator.png", Text = AppText.ExerciseToEnergyCalculator, CommandParameter=typeof(ExerciseToEnergyCalculatorPageModel), ShowDetail=false},
          new ImageCellModel() { Image = "bodyinfo.png", Text = AppText.BodyInformation, CommandParameter=typeof(BodyInfoPageModel), ShowDetail=false},
          new ImageCellModel() { Image = "profile.png", Text = AppText.Profile, CommandParameter=typeof(NewProfilePageModel), ShowDetail=false},
          new ImageCellModel() { Image = "more.png", Text = AppText.More , CommandParameter=typeof(MorePageModel), ShowDetail=false},
        };

      }
      catch (Exception ex)
      {
        Logging.LogError(ex);
      }
    }
    private ImageCellModel _selectedItem;

    public ImageCellModel SelectedItem
    {
      get => _selectedItem;
      set
      {
        if (Equals(_selectedItem, value))
          return;

        _selectedItem = value;
        RaisePropertyChanged();

        //call the tapped method on the model if it exists
        SelectedItem?.Tapped?.Invoke();

        //update detail view
        if(_selectedItem?.CommandParameter is Type)
        {
          // The entry's text is handed over as the title for the detail page.
          _updateDetailViewMethod?.Invoke(_selectedItem.CommandParameter as Type, _selectedItem.Text);
        }

        // Clearing the selection and raising the change again deselects the row in the view, so
        // tapping the same entry again counts as a new selection.
        _selectedItem = null;
        RaisePropertyChanged();
      }
    }
  }
}
