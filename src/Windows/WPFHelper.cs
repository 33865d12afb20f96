/*
 * Static helpers for grids whose rows are built in code, where each generated element carries its
 * row number as an integer Tag and a Name naming its field.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace HVisuPro.Windows
{
    public static class WPFHelper
    {
        public static void RegisterElementToGrid(Grid grid, int row, int column, UIElement UIElement)
        {
            grid.Children.Add(UIElement);

            Grid.SetRow(UIElement, row);
            Grid.SetColumn(UIElement, column);
        }

        public static FrameworkElement GetElement(Grid grid, int tag, string name)
        {
            // Matches on both Tag and Name and skips null Tags; a non-null Tag that is not a boxed
            // int makes the cast throw.
            return grid.Children.Cast<UIElement>().Where(ui => ui is FrameworkElement element && element.Tag != null && (int)element.Tag == tag && element.Name == name).FirstOrDefault() as FrameworkElement;
        }

        public static void RemoveElements(Grid grid, string[] fields, int row)
        {
            foreach (var item in fields)
            {
                // The row number is passed as the tag, so only that row's named elements are
                // removed.
                var element = GetElement(grid, row, item);
                if (element != null)
                {
                    grid.Children.Remove(element);
                }
            }
        }

        public static void ClearGrid(Grid grid)
        {
            // Keeps only row definition 0; a grid with no row definitions gives a count of -1, and
            // RemoveRange throws.
            grid.RowDefinitions.RemoveRange(1, grid.RowDefinitions.Count - 1);

            //smazat jen elementy s tagem, protoze v gridu jsou pouzite i jine elementy
            for (int i = grid.Children.Count - 1; i >= 0; i--)
            {
                // Counting down from the last index keeps RemoveAt from shifting children not yet
                // checked.
                if (grid.Children[i] is FrameworkElement element && element.Tag != null)
                {
                    grid.Children.RemoveAt(i);
                }
            }
        }
    }
}
