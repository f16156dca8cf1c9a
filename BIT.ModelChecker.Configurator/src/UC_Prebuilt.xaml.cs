/*
 * Slides between the main list of prebuilt checks and an options panel when the view model's
 * ShowPrebuiltEdit changes. The control listens to PropertyChanged on whichever ConfiguratorVM is
 * its DataContext. When that flag changes, it places the incoming panel just off-screen and makes
 * it visible. It then animates both panels' TranslateTransform X over 0.25 seconds and collapses
 * the outgoing panel when its slide ends. Add buttons hand the check bound to the clicked button
 * to the view model's NewPrebuilt.
 */
using JALRANIX.BIT.ModelChecker.API.DataModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    /// <summary>
    /// Interaction logic for UC_Prebuilt.xaml
    /// </summary>
    public partial class UC_Prebuilt : UserControl
    {
        public UC_Prebuilt()
        {
            InitializeComponent();

            DataContextChanged += UC_Prebuilt_DataContextChanged;
        }

        private void UC_Prebuilt_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old view model stops flag changes on a replaced DataContext from
            // still animating this control.
            if (e.OldValue is ConfiguratorVM oldVm)
                oldVm.PropertyChanged -= Vm_PropertyChanged;

            if (e.NewValue is ConfiguratorVM newVm)
                newVm.PropertyChanged += Vm_PropertyChanged;
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the ShowPrebuiltEdit change matters, and only while the DataContext is still a
            // ConfiguratorVM.
            if (e.PropertyName != nameof(ConfiguratorVM.ShowPrebuiltEdit) || !(DataContext is ConfiguratorVM vm))
                return;

            // Example with an 800 wide grid and editing turned on: the options start at X 800 and
            // move to 0 while the list moves from 0 to -800. Turning editing off reverses both
            // moves.
            var animationIn = new DoubleAnimation()
            {
                To = vm.ShowPrebuiltEdit ? 0 : GdWindow.ActualWidth,
                Duration = TimeSpan.FromSeconds(0.25d),
                EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseInOut }
            };

            var animationOut = new DoubleAnimation()
            {
                To = vm.ShowPrebuiltEdit ? GdWindow.ActualWidth * -1 : 0,
                Duration = TimeSpan.FromSeconds(0.25d),
                EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseInOut }
            };

            // Both RenderTransforms are cast to TranslateTransform, so each panel must have one
            // from its XAML.
            if (vm.ShowPrebuiltEdit)
            {
                ((TranslateTransform)CtrlPrebuiltOptions.RenderTransform).X = GdWindow.ActualWidth;
                CtrlPrebuiltOptions.Visibility = Visibility.Visible;
                // The list is collapsed only after it has slid fully out of view.
                animationOut.Completed += AnimationMainList_Completed;
            }
            else
            {
                ((TranslateTransform)CcMainLlist.RenderTransform).X = GdWindow.ActualWidth * -1;
                CcMainLlist.Visibility = Visibility.Visible;
                // When leaving edit mode, the options panel slides out through animationIn, so its
                // completion is the one that collapses it.
                animationIn.Completed += AnimationOptions_Completed;
            }

            CtrlPrebuiltOptions.RenderTransform.BeginAnimation(TranslateTransform.XProperty, animationIn);
            CcMainLlist.RenderTransform.BeginAnimation(TranslateTransform.XProperty, animationOut);
        }

        private void AnimationOptions_Completed(object sender, EventArgs e)
        {
            CtrlPrebuiltOptions.Visibility = Visibility.Collapsed;
        }

        private void AnimationMainList_Completed(object sender, EventArgs e)
        {
            CcMainLlist.Visibility = Visibility.Collapsed;
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Clicks whose sender, DataContext or button item don't match the expected types are
            // ignored.
            if (!(DataContext is ConfiguratorVM vm && sender is Button btn && btn.DataContext is PrebuiltCheck p))
                return;

            vm.NewPrebuilt(p);
        }
    }
}
