/*
 * Picks the main color for backgrounds: the current event's hex color when the event and its color
 * exist, otherwise a fixed fallback color.
 */
using Android.Graphics;

using Android.Widget;
using Zallabex.Core;

namespace Zallabex
{
    public class Colors
    {
        public static Color mainColor(){
            SEvent sEvent = IXWSDataAccess.sharedInstance().getCurrentEvent();
            if (sEvent != null && sEvent.hex_color != null)
            {
                return Color.ParseColor(sEvent.hex_color);
            }
            else { 
                return Color.ParseColor("#7A6352"); 
            }
        }
    }
}
