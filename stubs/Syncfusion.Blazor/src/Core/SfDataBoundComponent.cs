// Stand-in: Syncfusion.Blazor.SfDataBoundComponent (replaces the vendor's base for components with a
// DataSource). Adds the DataManager that SetDataManager builds from the bound data.
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor
{
    public abstract partial class SfDataBoundComponent : SfBaseComponent
    {
        /// <summary>The data manager over the component's data source.</summary>
        public DataManager DataManager { get; set; }

        /// <summary>
        /// Uses <paramref name="dataSource"/> when it is a DataManager; otherwise keeps (or makes) a
        /// local DataManager whose Json is the bound list.
        /// </summary>
        protected internal void SetDataManager<T>(object dataSource)
        {
            if (dataSource is DataManager manager)
            {
                DataManager = manager;
                return;
            }
            if (DataManager == null || DataManager.IsDataManager)
            {
                DataManager = new DataManager();
            }
            DataManager.Json = dataSource is IEnumerable<object> objects ? objects : (dataSource as System.Collections.IEnumerable)?.Cast<object>();
        }
    }
}
