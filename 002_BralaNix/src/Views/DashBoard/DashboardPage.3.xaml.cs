/*
 * Builds, in code, the row template for the dashboard's sales list. Each row is a one-row,
 * seven-column grid holding the item's name, its dollar sales value, a percentage badge and a
 * difference badge, divided by thin gray separators. CreateSalesDataTemplate assembles the row by
 * calling the static helpers, which make the separators, labels, gradient brushes and badge
 * frames. Every shown value comes from bindings against the row's item, so the helpers set only
 * binding paths and fixed styling. The percentage and difference cells each hold a red and a green
 * badge in the same grid cell, and the item's boolean flags decide which one is visible.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using BralaNix.Models;
using Xamarin.Essentials;
using BralaNix.Helper;
using System.Net.NetworkInformation;

using BralaNix.Views.LogIn;
using Rg.Plugins.Popup.Extensions;
using Acr.UserDialogs;

namespace BralaNix.Views.DashBoard
{
	public partial class DashboardPage : ContentPage
	{
        #region Sales template

        /// <summary>
        /// Returns a template whose factory lambda runs for every cell the list creates, so each
        /// row gets its own fresh view tree rather than sharing views between rows.
        /// </summary>
        DataTemplate CreateSalesDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var microFontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

                var grid = new Grid();
                // One-way binding lets the item supply the row's alternating background color; the
                // view never writes the color back.
                grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("AlternateSalesBgColor", BindingMode.OneWay));
                // Even columns (0, 2, 4, 6) get 2* and hold content, while odd columns (1, 3, 5)
                // get an absolute width of 1 and hold the separators. The four content columns
                // therefore split the remaining width equally.
                for (int column = 0; column < 7; column++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = column % 2 == 0 ? new GridLength(2, GridUnitType.Star) : new GridLength(1)
                    });
                }
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var nameLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = microFontSize,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                nameLabel.SetBinding(Label.TextProperty, "sName");
                grid.Children.Add(nameLabel, 0, 0);

                grid.Children.Add(CreateSeparator(), 1, 0);

                // The dollar sign is a fixed span placed ahead of the bound value, so a salesValue
                // of 1234.5 shows as $1234.50 because of the F2 format.
                var salesValueText = new FormattedString();
                salesValueText.Spans.Add(new Span { Text = "$" });
                var salesValueSpan = new Span();
                salesValueSpan.SetBinding(Span.TextProperty, new Binding("salesValue", stringFormat: "{0:F2}"));
                salesValueText.Spans.Add(salesValueSpan);

                var salesValueLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                salesValueLayout.Children.Add(new Label
                {
                    TextColor = Color.Gray,
                    FontSize = microFontSize,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FormattedText = salesValueText
                });
                grid.Children.Add(salesValueLayout, 2, 0);

                grid.Children.Add(CreateSeparator(), 3, 0);

                // The red and green badges share column 4, and both are always added. Their bound
                // visibility flags choose which one appears, and if both flags are true the badges
                // overlap. Each badge gets its own new label because a view can have only one
                // parent.
                grid.Children.Add(CreateIndicator("IsShowfrmRedPerSales", false, "ArrowImg", CreatePercentageLabel(microFontSize)), 4, 0);
                grid.Children.Add(CreateIndicator("IsShowfrmGrnPerSales", true, "ArrowImg", CreatePercentageLabel(microFontSize)), 4, 0);

                grid.Children.Add(CreateSeparator(), 5, 0);

                // Same red and green pairing as column 4, but for the difference value and its own
                // arrow image property.
                grid.Children.Add(CreateIndicator("IsShowfrmRedDiffSales", false, "DiffArrowImg", CreateDifferenceLabel(microFontSize)), 6, 0);
                grid.Children.Add(CreateIndicator("IsShowfrmGrnDiffSales", true, "DiffArrowImg", CreateDifferenceLabel(microFontSize)), 6, 0);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// The BoxView has no size set, so it fills its 1-unit grid column and draws a thin
        /// vertical line.
        /// </summary>
        static BoxView CreateSeparator()
        {
            return new BoxView { BackgroundColor = Color.LightGray };
        }

        /// <summary>
        /// Shared styling for badge text: white to stand out on the gradient, with MaxLines 1
        /// keeping each value on a single line inside the 30-high frame.
        /// </summary>
        static Label CreateIndicatorLabel(double fontSize)
        {
            return new Label
            {
                TextColor = Color.White,
                FontSize = fontSize,
                MaxLines = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        /// <summary>
        /// The bound span comes first and a literal % follows, so a salesPercentage of 7.5 reads
        /// 7.50%.
        /// </summary>
        static Label CreatePercentageLabel(double fontSize)
        {
            var percentageSpan = new Span();
            percentageSpan.SetBinding(Span.TextProperty, new Binding("salesPercentage", stringFormat: "{0:F2}"));

            var percentageText = new FormattedString();
            percentageText.Spans.Add(percentageSpan);
            percentageText.Spans.Add(new Span { Text = "%" });

            var label = CreateIndicatorLabel(fontSize);
            label.FormattedText = percentageText;
            return label;
        }

        /// <summary>
        /// Binds Text directly with no unit symbol, unlike the percentage label, and centers the
        /// text.
        /// </summary>
        static Label CreateDifferenceLabel(double fontSize)
        {
            var label = CreateIndicatorLabel(fontSize);
            label.SetBinding(Label.TextProperty, new Binding("salesDiffValue", stringFormat: "{0:F2}"));
            label.HorizontalTextAlignment = TextAlignment.Center;
            return label;
        }

        /// <summary>
        /// Only EndPoint is set, which gives a top-to-bottom gradient. The lighter shade holds for
        /// the first 10% and then darkens toward the bottom edge. Green shades are used for
        /// positive values and red shades for negative ones.
        /// </summary>
        static LinearGradientBrush CreateIndicatorBrush(bool isPositive)
        {
            var brush = new LinearGradientBrush { EndPoint = new Point(0, 1) };
            brush.GradientStops.Add(new GradientStop(isPositive ? Color.FromRgb(100, 198, 83) : Color.FromRgb(228, 5, 45), 0.1f));
            brush.GradientStops.Add(new GradientStop(isPositive ? Color.FromRgb(71, 149, 57) : Color.FromRgb(177, 0, 32), 1f));
            return brush;
        }

        /// <summary>
        /// Wraps the arrow and value in a rounded, gradient-filled Frame inside an outer
        /// StackLayout. arrowPath names the item property that supplies the image, so the arrow
        /// comes from the data and not from isPositive.
        /// </summary>
        static StackLayout CreateIndicator(string visibilityPath, bool isPositive, string arrowPath, Label valueLabel)
        {
            var arrowImage = new Image
            {
                HeightRequest = 13,
                WidthRequest = 13,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(3)
            };
            arrowImage.SetBinding(Image.SourceProperty, arrowPath);

            var content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 1,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            content.Children.Add(arrowImage);
            content.Children.Add(valueLabel);

            var frame = new Frame
            {
                HasShadow = false,
                MinimumWidthRequest = 150,
                HeightRequest = 30,
                CornerRadius = 5f,
                Margin = new Thickness(8),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(2),
                Background = CreateIndicatorBrush(isPositive),
                Content = content
            };

            var indicator = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Visibility is bound on the outer layout, so a false flag hides the frame, arrow and
            // label together.
            indicator.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            indicator.Children.Add(frame);
            return indicator;
        }

        #endregion
    }
}
