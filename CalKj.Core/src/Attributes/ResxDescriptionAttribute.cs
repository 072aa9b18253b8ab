using System;

namespace CalKj.Core.Attributes
{
    /// <summary>
    /// The <see cref="ResxDescriptionAttribute"/> provides a way for an 
    /// enum to have translated text from a resx file associated
    /// with its values.
    /// </summary>
    /// <seealso cref="System.Attribute"/>
    public class ResxDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of
        /// the <see cref="ResxDescriptionAttribute"/> class.
        /// </summary>
        /// <param name="resxKey">The Resx Key</param>
        public ResxDescriptionAttribute(string resxKey)
        {
            ResxKey = resxKey;
        }

        public string ResxKey { get; set; }
    }
}
