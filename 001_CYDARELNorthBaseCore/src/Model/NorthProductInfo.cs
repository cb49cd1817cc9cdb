/*
 * Plain models for a product with its free-form info and property list, a key-name-value property
 * item, and a report rule with a filter value, bounds and a relation code.
 */
namespace CYDAREL.North.BaseCore.Model
{
    public class NorthProductInfo
    {
        public int ProductId { get; set; }

        public string ProductName { get; set; }

        public int ProductConnType { get; set; }
        public Dictionary<string, string> ProductInfo { get; set; }
        public List<NorthProductPropertyInfo> PropertyInfos { get; set; }
    }

    public class NorthProductPropertyInfo
    {
        public int PropertyId { get; set; }

        public string PropertyCode { get; set; }

        public string PropertyName { get; set; }

        public string PropertyDataType { get; set; }

        /// <summary>
        /// Typed as PropertyTypeEnum, so the value is YC, YX or SET, unlike the int used for
        /// ProductConnType above.
        /// </summary>
        public PropertyTypeEnum PropertyType { get; set; }

        public string PropertyYCEvt0 { get; set; }
        public string PropertyYCEvt1 { get; set; }

    }

    public class ProductPropertyItem
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// MaxValue and MinValue are nullable ints, so a rule can leave either bound unset, but it
    /// cannot hold fractional bounds.
    /// </summary>
    public class ReportOtherRule
    {
        public string AttributeCode { get; set; }
        public string AttributeName { get; set; }
        public string AttributeType { get; set; }
        /// <summary>
        /// 增加过滤值
        /// </summary>
        public string FilterValue { get; set; }
        /// <summary>
        /// 最大值
        /// </summary>
        public int? MaxValue { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public int? MinValue { get; set; }
        public string ServiceName { get; set; }
        public string RelationCode { get; set; }
    }
}
