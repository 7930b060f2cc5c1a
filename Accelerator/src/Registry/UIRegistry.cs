/*
 * Provides shared fonts and named colors for the user interface. The fonts are created once per
 * process as static fields, and the static constructor fills the color table from an embedded XML
 * resource.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Accelerator.Registry
{
	/// <summary>
	/// Summary description for UIRegistry.
	/// </summary>
	public static class UIRegistry
	{
		private static Dictionary<string, Color> internalColors = new Dictionary<string, Color>();
		public static readonly Font MainFont = new Font("Verdana", 8.25f, FontStyle.Regular);
		public static readonly Font ProductBrandFont = new Font("Tahoma", 12f, FontStyle.Bold);
		public static readonly Font MenuHeaderFont = new Font("Verdana", 12f, FontStyle.Bold);
		public static readonly Font MenuItemFont = new Font("Verdana", 9f, FontStyle.Regular);
		public static readonly Font BreadCrumbFont = new Font("Verdana", 8f, FontStyle.Regular);
		public static readonly Font PropertyPageHeadingFont = new Font("Verdana", 14f, FontStyle.Regular);
		public static readonly Font PropertyPageSubHeadingFont = new Font("Verdana", 9f, FontStyle.Bold);
		public static readonly Font InstallMainStatusHeadingFont = new Font("Verdana", 16f, FontStyle.Regular);
		public static readonly Font MenuHeader2Font = new Font("Verdana", 11f, FontStyle.Regular);

        static UIRegistry()
		{
			XmlDocument docColors = new XmlDocument();
			// Each colors/color node must carry name, r, g and b. A missing attribute, a duplicate
			// name or a component outside 0 to 255 throws. Because this runs in the static
			// constructor, the whole class then fails to initialize.
			docColors.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.UIConfig.Colors.xml"));
			foreach (XmlNode colorNode in docColors.SelectNodes("colors/color"))
			{
				string name = colorNode.Attributes["name"].Value;
				string r = colorNode.Attributes["r"].Value;
				string g = colorNode.Attributes["g"].Value;
				string b = colorNode.Attributes["b"].Value;

				// FromArgb with three components gives a fully opaque color.
				Color color = Color.FromArgb(Convert.ToInt32(r), Convert.ToInt32(g), Convert.ToInt32(b));

				internalColors.Add(name, color);
			}
		}

		/// <summary>
		/// Lookups are case-sensitive, and an unknown name throws KeyNotFoundException.
		/// </summary>
		public static Color GetColor(string name)
		{
			return internalColors[name];
		}
	}
}
