/*
 * Data grid that, while its rows are grouped, moves TextBlocks tagged "ScrollChangedBag" by the
 * horizontal scroll offset so their text follows the scrolled content. OnApplyTemplate subscribes
 * to the scroll events of the template part "DG_ScrollViewer", and each horizontal change walks
 * the visual tree to reset the margins of those TextBlocks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace PrineFen.DefaultPlugins
{
    public class ExtendedDataGrid : DataGrid
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no part by that name, no handler is attached and the tagged text
            // never moves.
            var scrollViewer = (ScrollViewer)GetTemplateChild("DG_ScrollViewer");
            if (object.Equals(scrollViewer, null))
            {
                return;
            }
            scrollViewer.ScrollChanged += OnScrollChanged;
        }

        protected virtual void OnScrollChanged(ScrollChangedEventArgs e)
        {
            // Ignored when the grid is not grouping or when the change is purely vertical.
            if (!IsGrouping || Math.Abs(e.HorizontalChange) <= float.Epsilon)
            {
                return;
            }

            TraverseVisualTree(this, e.HorizontalOffset);
        }

        /// <summary>
        /// Recursive; a matching TextBlock is updated but its children are not searched. For
        /// example, a HorizontalOffset of 120 gives a left margin of 125, with 5 on the other
        /// sides.
        /// </summary>
        public static void TraverseVisualTree(DependencyObject reference, double offset)
        {
            var childrenCount = VisualTreeHelper.GetChildrenCount(reference);
            if (childrenCount == 0)
            {
                return; 
            }

            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(reference, i);
                if (child is TextBlock textBlock && (string)textBlock.Tag == "ScrollChangedBag")
                {
                    textBlock.Margin = new Thickness(offset + 5, 5, 5, 5);
                }
                else
                {
                    TraverseVisualTree(child, offset);
                }
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            OnScrollChanged(e);
        }
    }
}
