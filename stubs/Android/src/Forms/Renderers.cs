// Stand-in for Xamarin.Forms.Platform.Android's renderer and effect base types: ViewRenderer (its
// element, its native control, element and property change callbacks), ElementChangedEventArgs,
// PlatformEffect, and ToAndroid for colours.
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : System.EventArgs where TElement : Element
    {
        /// <summary>
        /// Carries only the new element; Xamarin.Forms' args also carry OldElement.
        /// </summary>
        public ElementChangedEventArgs(TElement newElement)
        {
            NewElement = newElement;
        }

        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer, IEffectControlProvider
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        global::Android.Views.View IVisualElementRenderer.View => (global::Android.Views.View)Control ?? this;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(Element));
            Element.EffectControlProvider = this;
        }

        protected void SetNativeControl(TNativeView control) => Control = control;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(Control);
            }
        }
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }

    public static class ColorExtensions
    {
        /// <summary>
        /// Always the default colour here; Xamarin.Forms converts the colour's RGBA values.
        /// </summary>
        public static global::Android.Graphics.Color ToAndroid(this Color self) => default;
    }
}
