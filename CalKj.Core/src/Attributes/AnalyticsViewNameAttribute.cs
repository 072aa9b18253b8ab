using System;

namespace CalKj.Core.Attributes
{
    /// <summary>
    /// Custon attribute to allow a screen name to be logged
    /// </summary>
    public sealed class AnalyticsViewNameAttribute : Attribute
    {
        private readonly string _viewName;

        public AnalyticsViewNameAttribute(string viewName)
        {
            _viewName = viewName;
        }

        public string ViewName => _viewName;
    }
}
