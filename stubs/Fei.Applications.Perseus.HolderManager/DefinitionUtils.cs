// Stand-in for Perseus (host application): reading the values of a holder definition XML. Not the real Perseus.
using System;
using System.Globalization;
using System.Xml;
using AngleUnit = Fei.Types.AngleUnit;
using BaseAngle = Fei.Applications.Perseus.Base.Types.Angle;
using BaseLength = Fei.Applications.Perseus.Base.Types.Length;
using FeiAngle = Fei.Types.Angle;
using FeiLength = Fei.Types.Length;
using Position = Fei.Applications.Perseus.Base.Types.Position;

namespace Fei.Applications.Perseus.HolderManager
{
    /// <summary>
    /// Reads typed values from the child nodes of a definition node (xpath "" is the node itself).
    /// A missing node gives the default, or HolderDefinitionException(missingMsg) when that message
    /// is given and the value is not optional; text that does not parse (invariant culture) gives
    /// HolderDefinitionException(invalidMsg). Lengths are in metres, angles in degrees.
    /// </summary>
    public static class DefinitionUtils
    {
        public static string ReadName(XmlNode node)
        {
            var name = ReadText(node, "Name");
            if (string.IsNullOrEmpty(name))
            {
                throw new HolderDefinitionException("Name not defined.");
            }
            return name;
        }

        public static Guid ReadGuid(XmlNode node, string xpath = "Guid")
        {
            var text = ReadText(node, xpath);
            if (text == null)
            {
                throw new HolderDefinitionException(xpath + " not defined.");
            }
            Guid guid;
            if (!Guid.TryParse(text, out guid))
            {
                throw new HolderDefinitionException("Invalid " + xpath + " value.");
            }
            return guid;
        }

        public static bool ReadBool(XmlNode node, string xpath, bool defaultValue)
        {
            var text = ReadText(node, xpath);
            if (text == null)
            {
                return defaultValue;
            }
            bool value;
            if (!bool.TryParse(text, out value))
            {
                throw new HolderDefinitionException("Invalid " + xpath + " value.");
            }
            return value;
        }

        /// <summary>
        /// Reads "major.minor"; the minor part is required with includeMinorPart, else only the major is read.
        /// </summary>
        public static Version ReadVersion(XmlNode node, string xpath, string missingMsg, string invalidMsg, bool includeMinorPart = false)
        {
            var text = ReadText(node, xpath);
            if (text == null)
            {
                return Missing<Version>(missingMsg, false, null);
            }
            var parts = text.Split('.');
            int major;
            int minor = 0;
            if (parts.Length > 2 || (includeMinorPart && parts.Length < 2)
                || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out major)
                || (includeMinorPart && !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minor)))
            {
                throw new HolderDefinitionException(invalidMsg);
            }
            return new Version(major, minor);
        }

        public static FeiLength ReadLength(XmlNode node, string xpath, string missingMsg, string invalidMsg)
        {
            var meters = ReadDouble(node, xpath, missingMsg, invalidMsg);
            return meters.HasValue ? new FeiLength(meters.Value) : null;
        }

        public static FeiAngle ReadAngle(XmlNode node, string xpath, string missingMsg, string invalidMsg, bool optional, FeiAngle defaultValue = null)
        {
            var text = ReadText(node, xpath);
            if (text == null)
            {
                return Missing(missingMsg, optional, defaultValue);
            }
            return new FeiAngle(ParseDouble(text, invalidMsg), AngleUnit.Degrees);
        }

        public static double? ReadDouble(XmlNode node, string xpath, string missingMsg = null, string invalidMsg = null, double? defaultValue = null)
        {
            var text = ReadText(node, xpath);
            if (text == null)
            {
                return Missing(missingMsg, false, defaultValue);
            }
            return ParseDouble(text, invalidMsg);
        }

        public static int? ReadInt(XmlNode node, string xpath, string missingMsg, string invalidMsg, int? defaultValue)
        {
            var text = ReadText(node, xpath);
            if (text == null)
            {
                return Missing(missingMsg, false, defaultValue);
            }
            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new HolderDefinitionException(invalidMsg);
            }
            return value;
        }

        /// <summary>
        /// Reads the children X, Y, Z (metres) and R (degrees) of the node; a missing child leaves that axis null.
        /// </summary>
        public static Position? ReadPosition(XmlNode node, string errorMsg, bool mandatory, Position? defaultValue)
        {
            if (node == null)
            {
                return Missing(mandatory ? errorMsg : null, false, defaultValue);
            }
            var x = ReadDouble(node, "X", null, errorMsg);
            var y = ReadDouble(node, "Y", null, errorMsg);
            var z = ReadDouble(node, "Z", null, errorMsg);
            var r = ReadDouble(node, "R", null, errorMsg);
            return new Position(ToLength(x), ToLength(y), ToLength(z),
                r.HasValue ? new BaseAngle(r.Value * Math.PI / 180.0) : (BaseAngle?)null);
        }

        private static string ReadText(XmlNode node, string xpath)
        {
            var target = string.IsNullOrEmpty(xpath) ? node : node.SelectSingleNode(xpath);
            return target == null ? null : target.InnerText.Trim();
        }

        private static T Missing<T>(string missingMsg, bool optional, T defaultValue)
        {
            if (missingMsg != null && !optional)
            {
                throw new HolderDefinitionException(missingMsg);
            }
            return defaultValue;
        }

        private static double ParseDouble(string text, string invalidMsg)
        {
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new HolderDefinitionException(invalidMsg);
            }
            return value;
        }

        private static BaseLength? ToLength(double? meters)
        {
            return meters.HasValue ? new BaseLength(meters.Value) : (BaseLength?)null;
        }
    }
}
