/*
 * A list of FoodItem with the XML root name Foods, letting XmlSerializer read and write a whole
 * collection.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CalKj.Core.Models
{
    [XmlRoot("Foods")]
    public class Foods : List<FoodItem>
    {
    }
}
