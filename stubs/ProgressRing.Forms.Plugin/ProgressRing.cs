// Stand-in for ProgressRing.Forms.Plugin (not served by the registry): the two ring views with the
// bindable properties the XAML sets. Nothing is drawn.
using Xamarin.Forms;

namespace ProgressRingControl.Forms.Plugin
{
    public class ProgressRing : ProgressBar
    {
        public static readonly BindableProperty RingThicknessProperty = BindableProperty.Create(nameof(RingThickness), typeof(double), typeof(ProgressRing), 5.0);
        public static readonly BindableProperty RingBaseColorProperty = BindableProperty.Create(nameof(RingBaseColor), typeof(Color), typeof(ProgressRing), Color.Gray);
        public static readonly BindableProperty RingProgressColorProperty = BindableProperty.Create(nameof(RingProgressColor), typeof(Color), typeof(ProgressRing), Color.Red);

        public double RingThickness { get { return (double)GetValue(RingThicknessProperty); } set { SetValue(RingThicknessProperty, value); } }
        public Color RingBaseColor { get { return (Color)GetValue(RingBaseColorProperty); } set { SetValue(RingBaseColorProperty, value); } }
        public Color RingProgressColor { get { return (Color)GetValue(RingProgressColorProperty); } set { SetValue(RingProgressColorProperty, value); } }
    }
}

namespace ProgressRing.Forms.Plugin
{
    public class CircularGauge : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(CircularGauge), 0.0);
        public static readonly BindableProperty AnimatedProgressProperty = BindableProperty.Create(nameof(AnimatedProgress), typeof(double), typeof(CircularGauge), 0.0);
        public static readonly BindableProperty AnimationEnabledProperty = BindableProperty.Create(nameof(AnimationEnabled), typeof(bool), typeof(CircularGauge), false);
        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(nameof(AnimationDuration), typeof(uint), typeof(CircularGauge), 250u);
        public static readonly BindableProperty AnimationEasingProperty = BindableProperty.Create(nameof(AnimationEasing), typeof(Easing), typeof(CircularGauge), Easing.Linear);
        public static readonly BindableProperty IsClockwiseProperty = BindableProperty.Create(nameof(IsClockwise), typeof(bool), typeof(CircularGauge), true);
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius), typeof(double), typeof(CircularGauge), 0.0);
        public static readonly BindableProperty ThicknessProperty = BindableProperty.Create(nameof(Thickness), typeof(double), typeof(CircularGauge), 0.0);
        public static readonly BindableProperty StartAngleProperty = BindableProperty.Create(nameof(StartAngle), typeof(double), typeof(CircularGauge), 0.0);
        public static readonly BindableProperty SweepAngleProperty = BindableProperty.Create(nameof(SweepAngle), typeof(double), typeof(CircularGauge), 360.0);
        public static readonly BindableProperty ArcColorProperty = BindableProperty.Create(nameof(ArcColor), typeof(Color), typeof(CircularGauge), Color.Default);
        public static readonly BindableProperty StartArcColorProperty = BindableProperty.Create(nameof(StartArcColor), typeof(Color), typeof(CircularGauge), Color.Default);

        public double Progress { get { return (double)GetValue(ProgressProperty); } set { SetValue(ProgressProperty, value); } }
        public double AnimatedProgress { get { return (double)GetValue(AnimatedProgressProperty); } set { SetValue(AnimatedProgressProperty, value); } }
        public bool AnimationEnabled { get { return (bool)GetValue(AnimationEnabledProperty); } set { SetValue(AnimationEnabledProperty, value); } }
        public uint AnimationDuration { get { return (uint)GetValue(AnimationDurationProperty); } set { SetValue(AnimationDurationProperty, value); } }
        public Easing AnimationEasing { get { return (Easing)GetValue(AnimationEasingProperty); } set { SetValue(AnimationEasingProperty, value); } }
        public bool IsClockwise { get { return (bool)GetValue(IsClockwiseProperty); } set { SetValue(IsClockwiseProperty, value); } }
        public double Radius { get { return (double)GetValue(RadiusProperty); } set { SetValue(RadiusProperty, value); } }
        public double Thickness { get { return (double)GetValue(ThicknessProperty); } set { SetValue(ThicknessProperty, value); } }
        public double StartAngle { get { return (double)GetValue(StartAngleProperty); } set { SetValue(StartAngleProperty, value); } }
        public double SweepAngle { get { return (double)GetValue(SweepAngleProperty); } set { SetValue(SweepAngleProperty, value); } }
        public Color ArcColor { get { return (Color)GetValue(ArcColorProperty); } set { SetValue(ArcColorProperty, value); } }
        public Color StartArcColor { get { return (Color)GetValue(StartArcColorProperty); } set { SetValue(StartArcColorProperty, value); } }
    }
}
