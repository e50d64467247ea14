/*
 * Points each page view model at local files through environment variables, builds it, and checks
 * what its constructor loaded. The COM-port view model takes its device names from
 * PNP_ENTITY_NAMES.
 */
using System;
using System.IO;
using System.Linq;
using SeltaVia.Vm;
using Xunit;

namespace SeltaVia.Tests
{
    /// <summary>
    /// The catalogue and the download list read from stubs/www, and the COM-port list from the WMI
    /// stand-in.
    /// </summary>
    public class PageTests
    {
        /// <summary>
        /// Climbs from the test output folder through parent folders until one holds stubs/www, so
        /// the files are found whatever the depth of the build output.
        /// </summary>
        static string Www(string file)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "www")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "www", file);
        }

        [Fact]
        public void CatalogueLoadsAndShowsTheChosenProduct()
        {
            Environment.SetEnvironmentVariable("SELTAVIA_PRODUCTS_URL", Www("Products.xml"));
            var vm = new ProductVM();

            Assert.Equal("", vm.Tip);
            // Products.xml holds two categories, with two products and one, so
            // Categorys[1].Products[0] is the only product of the second category.
            Assert.Equal(new[] { 2, 1 }, vm.MyProductList.Categorys.Select(c => c.Products.Count));
            var product = vm.MyProductList.Categorys[1].Products[0];
            Assert.Equal("ZLA0811", product.Header);
            Assert.Equal("https://shop.example/buy/zla0811", product.BuyLink);

            vm.DisplayDetailCommand.Execute(product);
            Assert.Same(product, vm.SelectProduct);
            // A null parameter leaves the current selection as it was.
            vm.DisplayDetailCommand.Execute(null);
            Assert.Same(product, vm.SelectProduct);
        }

        [Fact]
        public void CatalogueThatCannotBeReadSaysSo()
        {
            Environment.SetEnvironmentVariable("SELTAVIA_PRODUCTS_URL", Www("missing.xml"));
            Assert.Equal("获取产品列表出错，请检查网络后重启软件！", new ProductVM().Tip);
        }

        [Fact]
        public void DownloadListLoadsFilesAndLinks()
        {
            Environment.SetEnvironmentVariable("SELTAVIA_DOWNLOADS_URL", Www("DownloadList.xml"));
            var vm = new DownloadVM();

            Assert.Equal(new[] { "https://files.example/app/ZLA0421.pdf", "https://files.example/app/ZLA0811.pdf" },
                vm.MyDownloadList.Files.Select(f => f.Link));
            Assert.Equal("ZLA0421 使用手册", vm.MyDownloadList.Files[0].Header);
        }

        [Fact]
        public void ComPortsListedInNumberOrderWithTheirNames()
        {
            // Names are separated by |. A name without a (COMn) part, as in the last one, is left
            // out, and the rest are sorted by port number, so COM10 comes after COM2 even though
            // it sorts before it as text.
            Environment.SetEnvironmentVariable("PNP_ENTITY_NAMES",
                "USB-SERIAL CH340 (COM10)|Communications Port (COM2)|Bluetooth Link (COM1)|Intel(R) Management Engine");
            var vm = new ComTipsVM();

            Assert.Equal(new[] { "COM1", "COM2", "COM10" }, vm.Coms.Items.Select(i => i.ComNumber));
            Assert.Equal(new[] { "Bluetooth Link (COM1)", "Communications Port (COM2)", "USB-SERIAL CH340 (COM10)" },
                vm.Coms.Items.Select(i => i.ComName));
        }
    }
}
