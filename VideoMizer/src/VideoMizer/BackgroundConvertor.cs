/*
 * Paints ListView rows in alternating colours by finding each row's index in its owning ListView:
 * even indexes get gray and odd indexes white. Only the forward direction is supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace VideoMizer {
	public sealed class BackgroundConvertor : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			ListViewItem currentItem = (ListViewItem)value;
			ListView currentListView = ItemsControl.ItemsControlFromItemContainer(currentItem) as ListView;
			// The index is the row's position among the ListView's containers, so row 0 returns
			// gray, row 1 white, row 2 gray again.
			int currentIndex = currentListView.ItemContainerGenerator.IndexFromContainer(currentItem);

			if ((currentIndex % 2) == 0) {
				// this is the opaque color
				return new SolidColorBrush(Colors.Gray);
			} else {
				return Brushes.White;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
