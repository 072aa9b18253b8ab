/*
 * Cell model for rows with an icon, title and description, as ProfilePageModel builds them. Image
 * size, command parameter and disclosure indicator are plain fields with change-only notification.
 * DescriptionText is stored through a bindable property, so its value lives in the bindable
 * property store rather than in a field.
 */
using System;
using Xamarin.Forms;

namespace CalKj.Core.PageModels.CellModels
{
    public class ImageCellModel : BaseCellModel
    {
        private ImageSource _image;
        /// <summary>
        /// Icon width and height both default to 32 until a caller sets them.
        /// </summary>
        private int _imageHeightRequest = 32;
        private int _imageWidthRequest = 32;
        private object _commandParameter;
        private bool _showDisclosure;

        public ImageSource Image
        {
            get => _image;
            set
            {
                if (Equals(_image, value))
                {
                    return;
                }

                _image = value;
                OnPropertyChanged();
            }
        }

        private static void OnDescriptionTextChanging(BindableObject bindable, Object oldvalue, Object newvalue) 
        {
        }

        /// <summary>
        /// Registered under the name DescriptionText with a null default, so an untouched cell
        /// reads null for its description.
        /// </summary>
        public static BindableProperty DescriptionTextProperty =
            BindableProperty.Create( 
                propertyName: "DescriptionText", 
                returnType: typeof(string), 
                declaringType: typeof(ImageCellModel), 
                defaultValue: default(string), 
                propertyChanging: OnDescriptionTextChanging);


        public string DescriptionText
        {
            get => (string)GetValue(DescriptionTextProperty);

            set
            {
                // Compares against the currently stored value with ordinal rules and skips both
                // the store and the notification when they are equal.
                if (string.Equals(DescriptionText, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(DescriptionTextProperty, value);

                OnPropertyChanged();
            }
        }


        public int ImageHeightRequest
        {
            get => _imageHeightRequest;
            set
            {
                if (_imageHeightRequest == value)
                {
                    return;
                }

                _imageHeightRequest = value;
                OnPropertyChanged();
            }
        }

        public int ImageWidthRequest
        {
            get => _imageWidthRequest;
            set
            {
                if (_imageWidthRequest == value)
                {
                    return;
                }

                _imageWidthRequest = value;
                OnPropertyChanged();
            }
        }

        public object CommandParameter
        {
            get => _commandParameter;
            set
            {
                // Static object.Equals handles nulls on either side and uses the parameter's own
                // equality, so an equal but distinct object is not stored.
                if (Equals(_commandParameter, value))
                {
                    return;
                }

                _commandParameter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to false; the profile rows turn it on to show that a row leads to another page.
        /// </summary>
        public bool ShowDisclosure
        {
            get => _showDisclosure;
            set
            {
                if (_showDisclosure == value)
                {
                    return;
                }

                _showDisclosure = value;
                OnPropertyChanged();
            }
        }
    }
}
