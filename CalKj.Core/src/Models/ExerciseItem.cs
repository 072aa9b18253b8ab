/*
 * A bindable exercise model whose stored values map to XML attributes. Every setter returns early
 * when the value is unchanged and otherwise raises a change notification. Name and Description
 * also notify LocalisedDescription because that text is derived from them. ResultText and IsBlank
 * are left out of XML. LocalisedDescription has no setter and carries the SQLite Ignore attribute,
 * so it isn't mapped as a column.
 */
using System;
using System.Xml.Serialization;
using CalKj.Core.Extensions;
using CalKj.Core.Resources;
using SQLite;

namespace CalKj.Core.Models
{
    [XmlRoot("ExerciseItem")]
    public class ExerciseItem : BaseDataObject
    {
        private string _name;

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set
            {
                // Ordinal comparison means a change only in letter case still counts as a change
                // and notifies.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                // LocalisedDescription is raised alongside Name because its text is looked up by
                // Name.
                OnPropertyChanged("LocalisedDescription");
                OnPropertyChanged();
            }
        }


        private float _exerciseValue;

        [XmlAttribute("ExerciseValue")]
        public float ExerciseValue
        {
            get { return _exerciseValue; }
            set
            {
                // Exact float equality is used, so even a tiny difference counts as a change.
                if (_exerciseValue == value) return;
                _exerciseValue = value;
                OnPropertyChanged();
            }
        }

        private string _description;

        [XmlAttribute("Description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnPropertyChanged("LocalisedDescription");
                OnPropertyChanged();
            }
        }


        private int _timeExercisingInMinutes;

        [XmlAttribute("TimeExercisingInMinutes")]
        public int TimeExercisingInMinutes
        {
            get { return _timeExercisingInMinutes; }
            set
            {
                if (_timeExercisingInMinutes == value) return;
                _timeExercisingInMinutes = value;
                OnPropertyChanged();
            }
        }

        private string _image;

        [XmlAttribute("Image")]
        public string Image
        {
            get { return _image; }
            set
            {
                if (string.Equals(_image, value, StringComparison.Ordinal)) return;
                _image = value;
                OnPropertyChanged();
            }
        }

        private AccessType _access;

        [XmlAttribute("Access")]
        public AccessType Access
        {
            get { return _access; }
            set
            {
                if (_access == value) return;
                _access = value;
                OnPropertyChanged();
            }
        }

        private string _resultText;

        /// <summary>
        /// XmlIgnore keeps this out of XML only; unlike LocalisedDescription it carries no SQLite
        /// Ignore.
        /// </summary>
        [XmlIgnore]
        public string ResultText
        {
            get { return _resultText; }
            set
            {
                if (string.Equals(_resultText, value, StringComparison.Ordinal)) return;
                _resultText = value;
                OnPropertyChanged();
            }
        }

        private bool _isBlank;

        [XmlIgnore]
        public bool IsBlank
        {
            get { return _isBlank; }
            set
            {
                if (_isBlank == value) return;
                _isBlank = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        public string LocalisedDescription
        {
            get
            {
                // Fallback order: the resource string keyed by Name, then Description, then "?".
                // For example, a Name with no resource entry and a null Description yields "?".
                try
                {
                    var value = AppText.ResourceManager.GetString(Name);
                    // A lookup that IsNullOrEmpty treats as empty falls back to Description.
                    if (value.IsNullOrEmpty())
                    {
                        value = Description ?? "?";
                    }
                    return value;
                }
                catch (Exception ex)
                {
                    // A failed lookup, such as ResourceManager.GetString receiving a null Name, is
                    // logged at debug level only and falls back the same way.
                    Logging.Log(ex, LogLevel.Debug);
                    return Description ?? "?";
                }
            }
        }
    }
}
