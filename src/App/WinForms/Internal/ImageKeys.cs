#pragma warning disable 1591

namespace App.WinForms.Internal
{
	/// <summary>
	/// The index of a bitmap in the ImageResources cache, 0 to 19. The letters pick the file; each
	/// other name stands for the letter whose image it shows.
	/// </summary>
	internal enum ImageKeys
	{
		a = 0,
		b = 1,
		c = 2,
		d = 3,
		e = 4,
		f = 5,
		g = 6,
		h = 7,
		i = 8,
		j = 9,
		k = 10,
		l = 11,
		m = 12,
		n = 13,
		o = 14,
		p = 15,
		q = 16,
		r = 17,
		s = 18,
		t = 19,
		ColAutoAlign = a,
		ColAutoWidth = b,
		CheckMark = c,
		Bound = e,
		BoundPlaceholder = f,
		BoundArray = g,
		Unbound = h,
		MoveDown = i,
		ComboIcon = l,
		ListIcon = m,
		About = o,
		ShowHideHorizontal = p,
		ShowHideVertical = q,
		MoveUp = t
	}
}
