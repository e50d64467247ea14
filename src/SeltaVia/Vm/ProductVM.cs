/*
 * View model for a product catalogue fetched as XML when it is constructed. DisplayDetail sets the
 * selected product, and OpenLink hands a link to the system shell. If the fetch fails, Tip carries
 * an error message.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using SeltaVia.Model;

namespace SeltaVia.Vm
{
    public partial class ProductVM : ObservableObject
    {
        [ObservableProperty]
        private ProductList myProductList = new ProductList();

        [ObservableProperty]
        private string tip = "";

        [ObservableProperty]
        private ProductObj selectProduct = new ProductObj();

        /// <summary>
        /// Read from an environment variable, with a fixed default used when it is unset.
        /// </summary>
        private readonly string xmlUrl = System.Environment.GetEnvironmentVariable("SELTAVIA_PRODUCTS_URL") ?? "https://downloads.example/app/catalog/Products.xml";

        public ProductVM()
        {

            // Runs synchronously in the constructor, and the bool result is ignored here.
            UpdateProductList();

        }

        [RelayCommand]
        private void OpenLink(string link) 
        {
            if(string.IsNullOrEmpty(link)) 
            {
                return;
            }

            // Links that are non-empty but not URLs are dropped silently, as are empty ones.
            if(!HandyControl.Tools.RegexJudgment.IsUrl(link))
            {
                return;
            }

            // 打开URL
            System.Diagnostics.Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
        }

        [RelayCommand]
        private void DisplayDetail(ProductObj obj)
        {
            // A null argument leaves the current selection unchanged.
            if (obj == null)
            {
                return;
            }

            SelectProduct = obj;
        }



        private bool UpdateProductList() 
        {
            try 
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(ProductList));
                using XmlTextReader myXmlReader = new XmlTextReader(xmlUrl);
                // DTD processing is prohibited, so a document containing a DTD fails and ends up
                // in the catch.
                myXmlReader.DtdProcessing = DtdProcessing.Prohibit;
                MyProductList = mySerializer.Deserialize(myXmlReader) as ProductList;
            }
            catch 
            {
                // After an exception, MyProductList keeps its previous value, which is the empty
                // list created at construction.
                Tip = "获取产品列表出错，请检查网络后重启软件！";
                return false;
            }

            // If the cast with as gives null, MyProductList itself is now null and the method
            // reports failure without setting Tip.
            if(MyProductList == null)
            {
                return false;
            }

            return true;

        }

    }    
}
