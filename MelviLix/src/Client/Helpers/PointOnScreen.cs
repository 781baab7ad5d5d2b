/*
 * Tests a point against the bounds of each connected screen, in the order Screen.AllScreens lists
 * them. One method answers whether any screen contains the point; the other returns the first
 * screen that does.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelviLix.Client.Helpers
{
    public static class PointOnScreen
    {
        public static bool ThisPointIsOnOneOfTheConnectedScreens(Point point)
        {
            bool returned = false;

            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Bounds.Contains(point))
                {
                    returned = true;

                    break;
                }
            }

            return returned;
        }

        public static Screen GetScreenFromPoint(Point point)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Bounds.Contains(point))
                {
                    return screen;
                }
            }

            // Returns null when the point lies off every screen, so callers must check the result.
            return null;
        }
    }
}
