/*
 * Base page model for list pages: gives the view a replaceable collection of cell models and
 * creates that collection during Init when needed.
 */
using System.Collections.ObjectModel;
using CalKj.Core.PageModels.CellModels;

namespace CalKj.Core.PageModels
{
    public class BaseListViewPageModel : BasePageModel
    {
        private ObservableCollection<BaseCellModel> pageItems;
        public ObservableCollection<BaseCellModel> PageItems
        {
            get
            {
                return pageItems;
            }

            set
            {
                if (Equals(PageItems, value))
                    return;

                pageItems = value;
                RaisePropertyChanged(nameof(PageItems));
            }
        }

        public override void Init(object initData)
        {
            // An empty list is created only when InitAsync runs without being waited for, so the
            // view has a collection to bind to meanwhile; otherwise PageItems is left unchanged.
            if(!WaitForAsyncInit)
                PageItems = new ObservableCollection<BaseCellModel>();
            
            base.Init(initData);
        }
   }
}
