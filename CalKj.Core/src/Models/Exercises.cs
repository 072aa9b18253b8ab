/*
 * An XML-serializable list of exercise items whose root element is named Exercises.
 */
using System.Collections.Generic;

namespace CalKj.Core.Models
{
    [System.Xml.Serialization.XmlRoot("Exercises")]
    public class Exercises : List<ExerciseItem>
    {
    }
}
