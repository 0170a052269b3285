/*
 * Maps internal component base names, such as dmb_ part names and SPICE model letters, to display
 * labels for WPF bindings, and maps labels back again. Both directions read one fixed table, and a
 * null value or any name or label missing from it yields the Unknown constant instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Windows.Markup;

namespace DesktopWebUiV2.Converters
{
    public class BaseNameToUserFriendlyStringConverter : IValueConverter
    {
        const string Unknown = "";

        /// <summary>
        /// Display labels must stay distinct, because ConvertBack inverts this table with
        /// ToDictionary, which throws on a duplicate key; a second entry reusing an existing label
        /// would make every ConvertBack call fail.
        /// </summary>
        private Dictionary<string, string> Categories = new Dictionary<string, string> {
            {"dmb_bjt_npn", "BJT(NPN)"},
            {"dmb_bjt_pnp", "BJT(PNP)"},
            {"dmb_capacitor", "Capacitor"},
            {"dmb_capacitor_electrolytic", "Capacitor(Electrolytic)"},
            {"dmb_diode", "Diode"},
            {"dmb_fuse", "Fuse"},
            {"dmb_inductor", "Inductor"},
            {"dmb_lamp_incandescent", "Lamp(Incandescent)"},
            {"dmb_linear_regulator", "Linear Regulator"},
            {"dmb_mosfet_n", "MOSFET(N)"},
            {"dmb_mosfet_p", "MOSFET(P)"},
            {"dmb_opamp_5pin", "Opamp(5-pin)"},
            {"dmb_optocoupler", "Optocoupler"},
            {"dmb_resistor", "Resistor"},
            {"dmb_zener_diode", "Zener Diode"},
            {"D", "SPICE Diode"},
            {"NMOS", "SPICE MOSFET(N)"},
            {"PMOS", "SPICE MOSFET(P)"},
            {"NPN", "SPICE BJT(NPN)"},
            {"PNP", "SPICE BJT(PNP)"},
            {"NJF", "SPICE JFET(N)"},
            {"PJF", "SPICE JFET(P)"},
            {"", ""}
        };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            if (value == null) return BaseNameToUserFriendlyStringConverter.Unknown;

            var s = value.ToString();

            // Lookup is exact and case-sensitive: only "dmb_resistor" yields "Resistor", while
            // "DMB_RESISTOR" is not a key and falls through to Unknown.
            if (!Categories.Keys.Contains(s))
            {
                return BaseNameToUserFriendlyStringConverter.Unknown;
            }
            

            return Categories[s];

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return BaseNameToUserFriendlyStringConverter.Unknown;
            
            // The inverse is rebuilt on each call from the current table, so "SPICE Diode" maps
            // back to "D".
            var reverseCategories = Categories.ToDictionary(x => x.Value, x => x.Key);

            string v = value.ToString();
            if(!reverseCategories.Keys.Contains(value))
            {
                return Unknown;
            }

            return reverseCategories[v];
        }
    }

}
