/*
 * Turns a WPF button into a drop-down by opening the button's own ContextMenu directly below it
 * when clicked. The menu is shifted left if it would run past the window's right edge. The click
 * handler and the menu's Closed handler share IsContextMenuOpen, which stops a second open while
 * the menu is showing. The Closed handler is attached on each open and removed on close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace DesktopWebUiV2
{
    public class DropDownButtonBehavior : Behavior<Button>
    {
        private long AttachedCount;
        private bool IsContextMenuOpen;

        protected override void OnAttached()
        {
            base.OnAttached();

            // handledEventsToo is true, so the menu still opens when another handler has already
            // marked the click handled.
            this.AssociatedObject.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(AssociatedObject_Click), true);
        }

        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null && button.ContextMenu != null)
            {
                // The flag is cleared only in ContextMenu_Closed, so clicks while this menu is up
                // do nothing.
                if (!IsContextMenuOpen)
                {
                    ContextMenu browserContextMenu = button.ContextMenu;
                    browserContextMenu.AddHandler(ContextMenu.ClosedEvent, new RoutedEventHandler(ContextMenu_Closed), true);
                    System.Threading.Interlocked.Increment(ref AttachedCount);
                    browserContextMenu.PlacementTarget = button;

                    browserContextMenu.Placement = PlacementMode.Bottom;
                    browserContextMenu.IsOpen = true;
                    IsContextMenuOpen = true;
                    // The menu lives in its own popup, so the window is the button's.
                    Window window = Window.GetWindow(button);

                    // When the menu's screen left plus its width passes the window's right edge,
                    // the offset lines the menu's right edge up with the button's; a 100-wide
                    // button and a 180-wide menu give -80.
                    if (browserContextMenu.PointToScreen(new Point(0, 0)).X + browserContextMenu.ActualWidth > window.Left + window.ActualWidth)
                    {
                        browserContextMenu.HorizontalOffset = button.ActualWidth - browserContextMenu.ActualWidth;
                    }
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(AssociatedObject_Click));
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            IsContextMenuOpen = false;
            ContextMenu contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.RemoveHandler(ContextMenu.ClosedEvent, new RoutedEventHandler(ContextMenu_Closed));
                System.Threading.Interlocked.Decrement(ref AttachedCount);
            }
        }
    }
}
