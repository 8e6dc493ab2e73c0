/*
 * Plays a short spin-and-pulse on a ContentControl's content each time the control becomes
 * enabled, as long as the attached UseAnimation flag is true on it. Setting the flag subscribes
 * the control's IsEnabledChanged event. The handler then builds fresh transforms on the content
 * and starts two shared, frozen animations on them. Other targets and content that is not a
 * UIElement are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MILAVEX.CaseDesigner.Core
{
    public static class AnimateOnEnabledBehavior
    {
        // Attached property to enable or disable the animation.
        public static readonly DependencyProperty UseAnimationProperty =
            DependencyProperty.RegisterAttached(
                "UseAnimation",
                typeof(bool),
                typeof(AnimateOnEnabledBehavior),
                new PropertyMetadata(false, EnabledChangedHandler));

        public static bool GetUseAnimation(DependencyObject obj)
            => (bool)obj.GetValue(UseAnimationProperty);

        public static void SetUseAnimation(DependencyObject obj, bool value)
            => obj.SetValue(UseAnimationProperty, value);

        // Precreated pulse animation with repeat behavior.
        private static readonly DoubleAnimation _pulseAnimation = CreatePulseAnimation();
        // Precreated animations
        private static DoubleAnimation CreatePulseAnimation()
        {
            // Scales from the current value to 1.25 and back, taking 600 ms per cycle, so five
            // cycles give about 3 seconds of pulsing.
            var anim = new DoubleAnimation
            {
                To = 1.25,
                Duration = TimeSpan.FromMilliseconds(300),
                AutoReverse = true,
                RepeatBehavior = new RepeatBehavior(5),
                EasingFunction = new QuarticEase { EasingMode = EasingMode.EaseIn }
            };
            // Freezing lets this single instance be shared by every animated element.
            anim.Freeze();
            return anim;
        }

        private static readonly DoubleAnimation _rotateAnimation = CreateRotationAnimation();
        private static DoubleAnimation CreateRotationAnimation()
        {
            // With no From value, each run starts at the transform's angle, which the handler sets
            // to 0, so the content turns half a revolution in 500 ms.
            var anim = new DoubleAnimation
            {
                To = 180,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            anim.Freeze();
            return anim;
        }

        private static void EnabledChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ContentControl control)
            {
                // Unsubscribe first to avoid duplicates.
                control.IsEnabledChanged -= Button_IsEnabledChanged;
                // The removal above runs for both values, so setting false leaves the control
                // unsubscribed and repeated true values leave exactly one subscription.
                if ((bool)e.NewValue)
                {
                    control.IsEnabledChanged += Button_IsEnabledChanged;
                }
            }
        }

        private static void Button_IsEnabledChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not ContentControl control) return;
            
            // Only the switch to enabled animates; disabling does nothing.
            if (!control.IsEnabled || !GetUseAnimation(control)) return;

            if (control.Content is not UIElement element) return;

            // New transforms replace whatever RenderTransform the content had, so every run starts
            // from scale 1 and angle 0.
            var transformGroup = new TransformGroup();
            var scaleTransform = new ScaleTransform(1, 1);
            var rotateTransform = new RotateTransform(0);
            transformGroup.Children.Add(rotateTransform);
            transformGroup.Children.Add(scaleTransform);
            element.RenderTransform = transformGroup;
            // An origin of 0.5,0.5 spins and scales the content around its center.
            element.RenderTransformOrigin = new Point(0.5, 0.5);

            scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, _pulseAnimation);
            scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, _pulseAnimation);
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, _rotateAnimation);
        }

        
    }
}
