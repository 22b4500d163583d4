/*
 * Declares two attached properties for GridView columns, each typed by its own enum with None as
 * the default, and two routed UI commands for Undo and Redo. The static Get and Set pairs are the
 * accessors that XAML attribute syntax needs for attached properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELDARIA.WPFHelper
{
    /// <summary>Values of ExGridView.CommandTarget.</summary>
    public enum ExGridViewCommandTarget
    {
        None,
        Vertical,
    }

    /// <summary>Values of ExGridView.LinkMode.</summary>
    public enum ExGridViewLinkMode
    {
        None,
        Width,
    }

    /// <summary>
    /// Attached settings that XAML puts on the columns of a GridView (CommandTarget, LinkMode).
    /// </summary>
    public static class ExGridView
    {
        /// <summary>
        /// Registered with ExGridView as owner; an object on which the property is never set reads
        /// None.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.RegisterAttached(
            "CommandTarget", typeof(ExGridViewCommandTarget), typeof(ExGridView),
            new PropertyMetadata(ExGridViewCommandTarget.None));

        public static readonly DependencyProperty LinkModeProperty = DependencyProperty.RegisterAttached(
            "LinkMode", typeof(ExGridViewLinkMode), typeof(ExGridView),
            new PropertyMetadata(ExGridViewLinkMode.None));

        public static ExGridViewCommandTarget GetCommandTarget(DependencyObject obj)
        {
            return (ExGridViewCommandTarget)obj.GetValue(CommandTargetProperty);
        }

        public static void SetCommandTarget(DependencyObject obj, ExGridViewCommandTarget value)
        {
            obj.SetValue(CommandTargetProperty, value);
        }

        public static ExGridViewLinkMode GetLinkMode(DependencyObject obj)
        {
            return (ExGridViewLinkMode)obj.GetValue(LinkModeProperty);
        }

        public static void SetLinkMode(DependencyObject obj, ExGridViewLinkMode value)
        {
            obj.SetValue(LinkModeProperty, value);
        }
    }

    /// <summary>Undo and Redo commands that the list views bind.</summary>
    public static class AbsoluteCommands
    {
        /// <summary>
        /// The first argument is the text shown for the command and the second is its name; both
        /// are "Undo" here.
        /// </summary>
        public static readonly RoutedUICommand Undo = new RoutedUICommand("Undo", "Undo", typeof(AbsoluteCommands));

        public static readonly RoutedUICommand Redo = new RoutedUICommand("Redo", "Redo", typeof(AbsoluteCommands));
    }
}
