using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Converts icons to bitmaps once: the bitmap is kept as long as its icon lives, so icons that
	/// factories create anew on each call do not pile up.
	/// </summary>
	internal class ComplexBitmapCache
	{
		internal Image CachedFromHicon(Icon icon)
		{
			if (icon == null)
				throw new ArgumentNullException("icon");

			return _bitmaps.GetValue(icon, i => i.ToBitmap());
		}

		private readonly ConditionalWeakTable<Icon, Image> _bitmaps = new ConditionalWeakTable<Icon, Image>();
	}
}
