//
// ListSelectionAnimation.cs
//

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace HackerNewsReader {
  /// <summary>
  /// Uses a TranslateTransform for the animation so that it does not interfere with a RenderTransform
  /// defined on the UserControl level.
  /// </summary> 
  /// 
  ///<summary>
  /// A class that serves as the attachment for the IsAnimated property.
  ///</summary>
  public class ListSelectionAnimation {
    /// <summary>
    /// Attached bool, false by default; the change handler runs whenever the value changes, whether
    /// to true or to false.
    /// </summary>
    public static readonly DependencyProperty IsAnimatedProperty =
        DependencyProperty.RegisterAttached("IsAnimated", typeof(bool), typeof(ListSelectionAnimation), new PropertyMetadata(false, OnIsListSelectionAnimatedChanged));

    public static bool GetIsAnimated(DependencyObject obj) {
      return (bool)obj.GetValue(IsAnimatedProperty);
    }

    public static void SetIsAnimated(DependencyObject obj, bool value) {
      obj.SetValue(IsAnimatedProperty, value);
    }

    static SelectionChangedEventHandler da;

    /// <summary>
    /// Ignores design mode and non-ListBox targets. Otherwise it subscribes a SelectionChanged
    /// handler that animates the containers of added and removed items.
    /// </summary>
    private static void OnIsListSelectionAnimatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs args) {
      if (ViewModelBase.IsInDesignModeStatic) {
        return;
      }

      ListBox listBox = d as ListBox;
      if (listBox == null) {
        return;
      }

      // Selected items slide in from +70 and deselected items from -70. Items with no generated
      // container, where ContainerFromItem yields null, are skipped.
      listBox.SelectionChanged += (sender, e) => {
        foreach (object item in e.AddedItems) {
          FrameworkElement container = listBox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
          if (container != null) GetAnimation(container, true).Begin();
        }
        foreach (object item in e.RemovedItems) {
          FrameworkElement container = listBox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
          if (container != null) GetAnimation(container, false).Begin();
        }
      };
    }

    /// <summary>
    /// Builds a storyboard that eases a fresh TranslateTransform's X from ±70 to 0. For example,
    /// with fromRight true, X starts at 70 and reaches 0 over 0.8 s, after a 0.07 s delay.
    /// </summary>
    private static Storyboard GetAnimation(FrameworkElement element, bool fromRight) {
      double fromX = fromRight ? 70 : -70;
      double delay = 0.07;

      TranslateTransform translate = new TranslateTransform() { 
          X = fromX
      };
      // Replaces whatever RenderTransform the container had, so the offset applies immediately,
      // before the delayed start.
      element.RenderTransform = translate;

      Storyboard storyboard = new Storyboard() { 
          BeginTime = TimeSpan.FromSeconds(delay)
      };
      DoubleAnimation animation = new DoubleAnimation {
        To = 0,
        From = fromX,
        EasingFunction = new SineEase()
      };
      // Setting the storyboard's duration to match the animation's makes the storyboard finish
      // when the animation does.
      storyboard.Duration = animation.Duration = TimeSpan.FromSeconds(0.8);
      storyboard.Children.Add(animation);
      // The animation targets the transform object itself, so the property path is just "X".
      Storyboard.SetTarget(animation, translate);
      Storyboard.SetTargetProperty(animation, new PropertyPath("X"));
      return storyboard;
    }
  }
}
