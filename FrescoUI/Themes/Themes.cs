using System;
using System.Linq;
using System.Windows;

namespace FrescoUI.Themes
{
	public static class Themes
	{
		public static Uri LightColorsUri { get; } = new Uri("pack://application:,,,/FrescoUI;component/Themes/LightColors.xaml");
		public static Uri DarkColorsUri { get; } = new Uri("pack://application:,,,/FrescoUI;component/Themes/DarkColors.xaml");

		/// <summary>
		/// Puts the dark or the light colour dictionary into the application's resources in place
		/// of the other; styles that take their brushes as DynamicResource follow at once.
		/// </summary>
		public static void ToggleTheme(bool dark)
		{
			var dictionaries = Application.Current.Resources.MergedDictionaries;
			foreach (var colors in dictionaries.Where(IsColors).ToList())
				dictionaries.Remove(colors);
			dictionaries.Add(new ResourceDictionary { Source = dark ? DarkColorsUri : LightColorsUri });
		}

		// App.xaml may name the dictionaries by a relative address.
		private static bool IsColors(ResourceDictionary dictionary) =>
			new[] { LightColorsUri, DarkColorsUri }.Any(uri => dictionary.Source?.OriginalString.EndsWith(uri.AbsolutePath) == true);
	}
}
