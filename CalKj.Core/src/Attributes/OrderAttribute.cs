using System;

namespace CalKj.Core.Attributes
{
    /// <summary>
    /// Determines the ordering of a field/property
    /// when used in a GridView
    /// </summary>
    public class OrderAttribute : Attribute
    {
        public readonly int Order;

        public OrderAttribute(int order)
        {
            Order = order;
        }
    }
}
