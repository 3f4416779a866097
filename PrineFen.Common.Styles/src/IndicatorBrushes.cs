/*
 * Hands out the indicator's radial brushes by resource key from a single shared instance of the
 * markup-defined dictionary. Each public getter forwards a fixed key to _getBrush. A caller may
 * pass a Dispatcher so that the lookup runs on that dispatcher's thread instead of the caller's.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace PrineFen.Common.Styles
{
    public partial class IndicatorBrushes
    {
        /// <summary>
        /// Built on whichever thread first touches the class; all getters read from this one
        /// instance.
        /// </summary>
        private static readonly IndicatorBrushes _instance = new IndicatorBrushes();

        public static Brush GetRedRadialBrush(Dispatcher dispatcher = null)
        {
            return _getBrush( "RedRadialBrush", dispatcher );
        }

        public static Brush GetGreenRadialBrush(Dispatcher dispatcher = null)
        {
            return _getBrush("GreenRadialBrush", dispatcher);
        }

        public static Brush GetGrayRadialBrush(Dispatcher dispatcher = null)
        {
            return _getBrush("GrayRadialBrush", dispatcher);
        }

        public static Brush GetOrangeRadialBrush(Dispatcher dispatcher = null)
        {
            return _getBrush( "OrangeRadialBrush", dispatcher);
        }

        public static Brush GetGhostWhiteRadialBrush(Dispatcher dispatcher = null)
        {
            return _getBrush("GhostWhiteRadialBrush", dispatcher);
        }

        private static Brush _getBrush( string brushName, Dispatcher dispatcher = null )
        {
            Brush ret = null;
            // Without a dispatcher the lookup runs on the calling thread. Dispatcher.Invoke is
            // synchronous, so ret has been set by the delegate before it is returned.
            if ( null == dispatcher ) ret = (Brush) _instance[brushName];
            else dispatcher.Invoke( new Action( () =>
            {
                ret = (Brush)_instance[brushName];
            }));

            return ret;
        }

        private IndicatorBrushes()
        {
            InitializeComponent();
        }
    }
}
