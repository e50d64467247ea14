/*
 * Models a product catalogue for XML serialization: a ProductList holds a version, a time string
 * and categories, each with a title and a list of ProductObj items. The MVVM toolkit generates a
 * public property from each ObservableProperty field that raises change notifications, so views
 * can bind to these objects directly.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SeltaVia.Model
{
    [XmlRoot("ProductObj")]
    public partial class ProductObj : ObservableObject
    {
        [ObservableProperty]
        private string header;

        [ObservableProperty]
        private string img;

        [ObservableProperty]
        private string info;

        [ObservableProperty]
        private string detail;

        /// <summary>
        /// Links are stored as plain strings, and nothing here checks their format.
        /// </summary>
        [ObservableProperty]
        private string detailLink;

        [ObservableProperty]
        private string buyLink;

        /// <summary>
        /// 判断是否在售
        /// </summary>

        [ObservableProperty]
        private bool isAvailable;

        [ObservableProperty]
        private bool isGoods;

    }

    [XmlRoot("ProductCategory")]
    public partial class ProductCategory : ObservableObject
    {

        /// <summary>
        /// 标题
        /// </summary>
        [ObservableProperty]
        private string title;

        /// <summary>
        /// 产品列表
        /// </summary>
        [XmlElement("Products")]
        [ObservableProperty]
        private List<ProductObj> products = new List<ProductObj>();

    }

    [XmlRoot("ProductList")]
    public partial class ProductList : ObservableObject
    {
        /// <summary>
        /// 版本号
        /// </summary>
        [ObservableProperty]
        private string version;


        /// <summary>
        /// Kept as a string, so the time value is held as read and is never parsed or checked.
        /// </summary>
        [ObservableProperty]
        private string time;


        /// <summary>
        /// 分类列表
        /// </summary>
        [XmlElement("Categorys")]
        [ObservableProperty]
        private List<ProductCategory> categorys = new List<ProductCategory>();

    }

}
