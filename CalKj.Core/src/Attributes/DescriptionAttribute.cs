using System;

namespace CalKj.Core.Attributes
{
    /// <summary>
    /// The <see cref="DescriptionAttribute"/> provides a way for an 
    /// enum to have friendly text associated
    /// with its values.
    /// </summary>
    /// <seealso cref="System.Attribute"/>
    public class DescriptionAttribute : Attribute
    {
        public string DescriptionText { get; set; }
        public string ResxKey { get; set; }

        /// <summary>
        /// Initializes a new instance of
        /// the <see cref="DescriptionAttribute"/> class.
        /// </summary>
        /// <param name="descriptionText">Friendly text.</param>
        public DescriptionAttribute(string descriptionText)
        {
            DescriptionText = descriptionText;
        }
    }
}
