/*
 * Builds in code the template for one list row: a ViewCell that wraps a seven-column Grid bound to
 * an item's name, count, percentage and difference values. LoadDataTemplate lays out the grid,
 * places the separators, and hands the coloured badges to CreatePercentageBadge and
 * CreateDifferenceBadge. Each badge puts a bound arrow image from CreateArrow and a white label
 * inside a gradient Frame painted by CreateGreenBrush or CreateRedBrush. The green and red
 * variants share a grid column, and separate boolean bindings decide which of them shows. Every
 * binding resolves against the row's BindingContext.
 */
using Xamarin.Forms;

namespace BralaNix.Views.DashBoard
{
	public partial class DashboardPage : Xamarin.Forms.ContentPage
	{
		private sealed partial class am
		{
			/// <summary>
			/// Each call builds a new ViewCell and view tree, and new brushes for every badge, so
			/// no row shares views with another.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var grid = new Grid();
				grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("AlternateCarsBgColor", BindingMode.OneWay));
				// The four content columns have star weight 2 and split the remaining width
				// equally, a quarter each. The three 1-unit absolute columns between them hold the
				// separator lines.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
				// The grid has one star row, so the separators stretch to the full row height
				// without setting a row span.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

				var nameLabel = new Label
				{
					TextColor = Color.Black,
					FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Margin = new Thickness(10, 0, 0, 0)
				};
				// No column is set, so the name label sits in column 0.
				nameLabel.SetBinding(Label.TextProperty, new Binding("sName"));
				grid.Children.Add(nameLabel);

				// A BoxView in the 1-unit column draws as a thin vertical divider.
				var firstSeparator = new BoxView { BackgroundColor = Color.LightGray };
				Grid.SetColumn(firstSeparator, 1);
				grid.Children.Add(firstSeparator);

				var countStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};
				Grid.SetColumn(countStack, 2);
				var countLabel = new Label
				{
					TextColor = Color.Gray,
					FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				countLabel.SetBinding(Label.TextProperty, new Binding("carcountValue"));
				countStack.Children.Add(countLabel);
				grid.Children.Add(countStack);

				var secondSeparator = new BoxView { BackgroundColor = Color.LightGray };
				Grid.SetColumn(secondSeparator, 3);
				grid.Children.Add(secondSeparator);

				// The green and red percentage badges both go into column 4. A Grid draws later
				// children on top, so if both flags are true the red badge covers the green one.
				var greenPercentage = CreatePercentageBadge("IsShowfrmGrnPerCars", CreateGreenBrush());
				Grid.SetColumn(greenPercentage, 4);
				grid.Children.Add(greenPercentage);

				var redPercentage = CreatePercentageBadge("IsShowfrmRedPerCars", CreateRedBrush());
				Grid.SetColumn(redPercentage, 4);
				grid.Children.Add(redPercentage);

				var thirdSeparator = new BoxView { BackgroundColor = Color.LightGray };
				Grid.SetColumn(thirdSeparator, 5);
				grid.Children.Add(thirdSeparator);

				// The difference badges reverse that order: red is added first, so green covers
				// red when both are visible.
				var redDifference = CreateDifferenceBadge("IsShowfrmRedDiffCars", CreateRedBrush());
				Grid.SetColumn(redDifference, 6);
				grid.Children.Add(redDifference);

				var greenDifference = CreateDifferenceBadge("IsShowfrmGrnDiffCars", CreateGreenBrush());
				Grid.SetColumn(greenDifference, 6);
				grid.Children.Add(greenDifference);

				return new ViewCell { View = grid };
			}

			private static StackLayout CreatePercentageBadge(string visibilityPath, Brush background)
			{
				var outer = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				// The wrapper's visibility follows the boolean at visibilityPath, which lets one
				// colour variant be hidden while the other shows.
				outer.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));

				var frame = new Frame
				{
					HasShadow = false,
					WidthRequest = 150,
					HeightRequest = 30,
					CornerRadius = 5,
					Margin = new Thickness(8),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(2),
					Background = background
				};

				var content = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 1,
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};
				content.Children.Add(CreateArrow("ArrowImg"));

				var valueSpan = new Span();
				// The F2 format applies to numeric values. For example, 12.3456 becomes "12.35",
				// and the literal span then gives "12.35%". A string value passes through
				// unformatted.
				valueSpan.SetBinding(Span.TextProperty, new Binding("carcountPercentage", stringFormat: "{0:F2}"));
				var formatted = new FormattedString();
				formatted.Spans.Add(valueSpan);
				formatted.Spans.Add(new Span { Text = "%" });

				// MaxLines of 1 keeps the text on one line inside the 30-unit frame height.
				var label = new Label
				{
					TextColor = Color.White,
					FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
					MaxLines = 1,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					FormattedText = formatted
				};
				content.Children.Add(label);

				frame.Content = content;
				outer.Children.Add(frame);
				return outer;
			}

			private static StackLayout CreateDifferenceBadge(string visibilityPath, Brush background)
			{
				var outer = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				outer.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));

				// This frame requests a width of 60, narrower than the 150 used by the percentage
				// badge.
				var frame = new Frame
				{
					HasShadow = false,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					WidthRequest = 60,
					HeightRequest = 30,
					CornerRadius = 5,
					Margin = new Thickness(8),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(2),
					Background = background
				};

				var content = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 1,
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};
				content.Children.Add(CreateArrow("DiffArrowImg"));

				var label = new Label
				{
					TextColor = Color.White,
					MaxLines = 1,
					FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalTextAlignment = TextAlignment.Center
				};
				// The difference uses the same two-decimal format, so 3 becomes "3.00", but no "%"
				// follows it.
				label.SetBinding(Label.TextProperty, new Binding("carcountDiffValue", stringFormat: "{0:F2}"));
				content.Children.Add(label);

				frame.Content = content;
				outer.Children.Add(frame);
				return outer;
			}

			/// <summary>
			/// Each arrow is 13 by 13, with its source bound to the given path. The percentage and
			/// difference badges pass different paths, so each badge takes its arrow from its own
			/// item property.
			/// </summary>
			private static Image CreateArrow(string sourcePath)
			{
				var image = new Image
				{
					HeightRequest = 13,
					WidthRequest = 13,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					Margin = new Thickness(3)
				};
				image.SetBinding(Image.SourceProperty, new Binding(sourcePath));
				return image;
			}

			private static LinearGradientBrush CreateGreenBrush()
			{
				// With the default StartPoint of (0,0), an EndPoint of (0,1) makes the gradient
				// run top to bottom. The first colour stays solid up to offset 0.1, then blends
				// into the second colour at the bottom edge.
				var brush = new LinearGradientBrush { EndPoint = new Point(0, 1) };
				brush.GradientStops.Add(new GradientStop { Color = Color.FromHex("#64C653"), Offset = 0.1f });
				brush.GradientStops.Add(new GradientStop { Color = Color.FromHex("#479539"), Offset = 1f });
				return brush;
			}

			private static LinearGradientBrush CreateRedBrush()
			{
				// Uses the same vertical layout and offsets as the green brush, with red stops.
				var brush = new LinearGradientBrush { EndPoint = new Point(0, 1) };
				brush.GradientStops.Add(new GradientStop { Color = Color.FromHex("#E4052D"), Offset = 0.1f });
				brush.GradientStops.Add(new GradientStop { Color = Color.FromHex("#B10020"), Offset = 1f });
				return brush;
			}
		}
	}
}
