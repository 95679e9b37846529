/*
 * Wraps an Image in a fixed-size, rounded, solid green frame for WPF layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Assistant;
using System.Windows.Interop;

namespace Assistant
{
    class Funcs
    {
        public static Border addBorder(Image cont,double Width,double Height)
        {
            // The thickness comes out of Width and Height, so a 100 by 100 border leaves the image
            // 90 by 80, and the matching green background shows wherever the image leaves space
            // uncovered.
            return new Border
            {
                BorderBrush = Brushes.Green,
                BorderThickness = new Thickness {Bottom = 10,Top = 10,Left = 5,Right = 5},
                CornerRadius = new CornerRadius {BottomLeft = 20, BottomRight = 20,TopLeft = 20,TopRight = 20},
                Background = Brushes.Green,
                Width = Width,
                Height = Height,
                Child = cont
            };
        }
    }
}
