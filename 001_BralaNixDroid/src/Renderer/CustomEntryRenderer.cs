/*
 * Renders the shared CustomEntry control as a native Android text field, styled once when a new
 * element is attached. Padding, background drawables and input type come from the control's
 * properties, with dp sizes turned into pixels by DpToPixels. The style checks run in order, so
 * when several flags are set the later background replaces the earlier one.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Java.Lang;
using BralaNix;
using BralaNix.CustomControl;
using BralaNix.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace BralaNix.Droid.Renderer
{
    public class CustomEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Scales density-independent pixels by the screen density; for example 12 dp at a density
        /// of 2.0 gives 24 pixels.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
        }

        public CustomEntryRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // A null NewElement means the renderer is being detached, so styling runs only for an
            // attached element.
            if (e.NewElement != null)
            {
                var customControl = (CustomEntry)Element;

                // Sets left padding to zero and right padding to 12 dp, keeping the native top and
                // bottom padding.
                Control.SetPadding((int)DpToPixels(Context, Convert.ToSingle(0)), Control.PaddingTop, (int)DpToPixels(Context, Convert.ToSingle(12)), Control.PaddingBottom);

                //Curved corners
                if (customControl.IsCurvedCornersEnabled)
                {
                    var gradientDrawable = new GradientDrawable();
                    gradientDrawable.SetShape(ShapeType.Rectangle);
                    gradientDrawable.SetColor(customControl.BackgroundColor.ToAndroid());
                    gradientDrawable.SetStroke(customControl.BorderWidth, (customControl.BorderColor.ToAndroid()));
                    gradientDrawable.SetCornerRadius(DpToPixels(Context, Convert.ToSingle(customControl.CornerRadius)));
                    Control.SetBackground(gradientDrawable);
                }

                //Bottom Bordered Entry
                if (customControl.ShowSingleLine)
                {
                    var gradientDrawable = new GradientDrawable();
                    gradientDrawable.SetShape(ShapeType.Line);
                    gradientDrawable.SetColor(customControl.BackgroundColor.ToAndroid());
                    gradientDrawable.SetStroke(customControl.BorderWidth, (customControl.BorderColor.ToAndroid()));
                    // Replaces any curved-corner background set above when both flags are on.
                    Control.SetBackgroundDrawable(gradientDrawable);
                    // Zeroes all four paddings, dropping the 12 dp right padding set earlier.
                    Control.SetPadding((int)DpToPixels(Context, Convert.ToSingle(0)), 0, (int)DpToPixels(Context, Convert.ToSingle(0)), (int)DpToPixels(Context, Convert.ToSingle(0)));
                }

                //Disable default entry line
                if (customControl.NoLine)
                {
                    var gradientDrawable = new GradientDrawable();
                    gradientDrawable.SetColor(customControl.BackgroundColor.ToAndroid());
                    // A plain fill with no stroke hides the native underline; as the last
                    // background step it wins over both styles above.
                    Control.SetBackground(gradientDrawable);
                }

                if (e.NewElement.Keyboard == Keyboard.Numeric)
                {
                    // Only numeric entries with ShowSpecialChar accept a decimal point and a minus
                    // sign; other numeric entries keep the keyboard's default input type.
                    if (customControl.ShowSpecialChar)
                    {
                        Control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned;
                    }
                }
            }
        }
    }
}
