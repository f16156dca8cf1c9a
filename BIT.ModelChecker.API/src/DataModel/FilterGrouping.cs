/*
 * Builds a display string for a tree of filter groups, written as Bold and Span elements whose
 * Foreground attributes color each part. Display recurses through SubGroups and wraps each one in
 * parentheses. A group that has subgroups shows only them, and its own Filters are rendered only
 * when it has none. Each filter becomes four spans joined by spaces, and filters are joined by a
 * bold, uppercased, localized AND.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JALRANIX.BIT.ModelChecker.API.Extensions;
using JALRANIX.BIT.ModelChecker.API.Localization;
using JALRANIX.BIT.Common.API.Localization;
using System.Security;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    public class FilterGrouping
    {
        [JetBrains.Annotations.NotNull]
        [JetBrains.Annotations.ItemNotNull]
        public List<FilterGrouping> SubGroups { get; }

        [JetBrains.Annotations.NotNull]
        [JetBrains.Annotations.ItemNotNull]
        public List<Filter> Filters { get; }

        public Enums.Operators Operator { get; }

        [JetBrains.Annotations.NotNull]
        public string Display => GetDisplay();

        public FilterGrouping(Enums.Operators op)
        {
            SubGroups = new List<FilterGrouping>();
            Filters = new List<Filter>();
            Operator = op;
        }

        [JetBrains.Annotations.NotNull]
        private string GetDisplay()
        {
            var result = string.Empty;

            // Example: two subgroups that display A and B, neither one Exclude, give "((A)(B))",
            // while a single subgroup gives "(A)" without the outer pair.
            if (SubGroups.Count > 0)
            {
                if (SubGroups.Count == 1)
                {
                    return $"({SubGroups[0].Display})";
                }

                result += "(";
                foreach (var group in SubGroups)
                {
                    // Only Exclude groups get a bold label in front; a group with any other
                    // operator is placed directly after the previous one.
                    if (group.Operator == Enums.Operators.Exclude)
                        result += $"  <Bold>{SecurityElement.Escape(Enums.GetOperatorDisplay(group.Operator).ToUpper())}</Bold>  ";
                    result += $"({group.Display})";
                }

                result += ")";
            }
            else
            {
                // First we go through and build what we want to display for filters
                var spanned = Filters.Select(x => GetFilterSpans(x).Replace("\r\n", string.Empty)).ToList();

                // Now we join the spanned filters together with a bold AND
                result += string.Join($"  {new XElement("Bold", SecurityElement.Escape(CommonResources.Label_And.ToUpper()))}  ", spanned);
            }

            return result;
        }

        [JetBrains.Annotations.NotNull]
        private string GetFilterSpans([JetBrains.Annotations.NotNull] Filter f)
        {
            if (f == null) throw new ArgumentNullException(nameof(f));

            // The category and property are first turned into display text and then escaped. A
            // null from Escape, which comes only from null input, raises InvalidOperationException
            // instead of producing an empty span.
            var category = new XElement("Span") { Value = SecurityElement.Escape(Enums.GetCategoryDisplay(f.Category)) ??
                                                          throw new InvalidOperationException(
                                                              "Security element returned null for category") };
            category.Add(new XAttribute("Foreground", "DarkRed"));

            var prop = new XElement("Span") { Value = SecurityElement.Escape(f.Property.GetDisplayValue()) ??
                                                      throw new InvalidOperationException(
                                                          "Security element returned null for foreground") };
            prop.Add(new XAttribute("Foreground", "Green"));

            // The condition span has no Foreground attribute, so it keeps the default color.
            var condition = new XElement("Span", SecurityElement.Escape(Enums.GetConditionDisplay(f.Condition)));
            // The escaped apostrophe and quote entities are turned back into plain characters, so
            // the value shows them literally once XElement writes its own content.
            var displayText = new XElement("Span") { Value = SecurityElement.Escape(f.DisplayText)?.Replace("&apos;", "'").Replace("&quot;", "\"") ??
                                                         throw new InvalidOperationException("Security element returned null for Condition") };
            displayText.Add(new XAttribute("Foreground", "Blue"));

            // Each XElement becomes its markup text here; for example, a category span reads <Span
            // Foreground="DarkRed">Walls</Span>.
            return string.Join(" ", category, prop, condition, displayText);
        }
    }
}
