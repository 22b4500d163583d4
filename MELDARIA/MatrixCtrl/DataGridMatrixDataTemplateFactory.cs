/*
 * Builds a WPF DataTemplate for one matrix column at run time from a XAML text held in code.
 * GetColumnTemplate puts the column's property name into every binding path and writes the result
 * to a file in the logging directory. It then parses that file back with XamlReader and deletes
 * it. The static constructor fixes the file path and creates the LOG subfolder once, before the
 * first template is built. Every call writes, reads and deletes the same path, so calls must not
 * overlap.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.IO;
using MELDARIA.WPFHelper;
using System.Windows.Media;

namespace MELDARIA.MatrixCtrl
{
    /// <summary>
    /// Declares no instance members; its only shared state is the scratch file path used by every
    /// call.
    /// </summary>
    public class DataGridMatrixDataTemplateFactory
    {
        /// <summary>
        /// Full path of the scratch file that each template passes through. The file name is
        /// appended to the directory path with no separator added, so the separator has to come
        /// from the directory path itself.
        /// </summary>
        static readonly string sFileName;
        /// <summary>
        /// Runs once, before GetColumnTemplate is first used, so the path is fixed and the LOG
        /// subfolder exists before any file is written.
        /// </summary>
        static DataGridMatrixDataTemplateFactory()
        {
            sFileName = LoggingHelper.GetLoggingDirPath() + "DataGridMatrixDataTemplate.xaml";
            LoggingHelper.CreateSubFolderAtProgramData("LOG");
        }

        /// <summary>
        /// Returns a template whose bindings all read one cell object of the bound row, or null
        /// when the XAML cannot be loaded. A load failure is logged, not thrown. The file write
        /// sits outside the try block, so exceptions from writing do reach the caller.
        /// </summary>
        public static DataTemplate GetColumnTemplate(int nCol)
        {
            // The name must match a property of the row object. For example, nCol 7 gives
            // ItemCol_7 and paths such as ItemCol_7.Gain. MatrixRowItems declares ItemCol_0 to
            // ItemCol_43, so any other number names no property there.
            string strColBindingName = "ItemCol_" + nCol.ToString();


            // Every binding path starts with _REPLACE_STRING_, so one template text serves all
            // columns. The StaticResource ControlTemplate_SafeButton is not declared in these
            // resources; it comes from the application's (AppResources.xaml).
            string strTemplate = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" 
    xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
    xmlns:LANVEMEXConverters=""clr-namespace:MELDARIA.LANVEMEX.Converters;assembly=D2000GUI""
    xmlns:MELDARIA_MatrixCtrl=""clr-namespace:MELDARIA.MatrixCtrl;assembly=D2000GUI""
  	xmlns:MELDARIA_MatrixCtrl_Logic=""clr-namespace:MELDARIA.MatrixCtrl.Logic;assembly=D2000GUI"" >
        <DataTemplate.Resources>
            <BooleanToVisibilityConverter x:Key=""BooleanToVisibilityConverter""/>
            <LANVEMEXConverters:EnumRadioConverter x:Key=""EnumRadioConverter"" />
            <MELDARIA_MatrixCtrl:MatrixItemGainGradientConverter x:Key=""MatrixItemGainGradientConverter""/>
        </DataTemplate.Resources>
        <Grid x:Name=""m_gridTT"" MinHeight=""25"" MinWidth=""25"" ToolTip=""{Binding Path=_REPLACE_STRING_.ToolTipText}"">

            <Border x:Name=""m_bdGrid"" BorderThickness=""0.2"" BorderBrush=""{x:Static Brushes.White}"" Margin=""-2"" Background=""{x:Static Brushes.Transparent}""/>

            <Grid x:Name=""m_gridSafe"" MaxHeight=""25"" MaxWidth=""25"" >
                <Grid.ColumnDefinitions>
                    <ColumnDefinition/>
                    <ColumnDefinition/>
                </Grid.ColumnDefinitions>
                <Grid.RowDefinitions>
                    <RowDefinition/>
                    <RowDefinition/>
                </Grid.RowDefinitions>
                <CheckBox x:Name=""m_safe_None"" Content=""None"" IsChecked=""{Binding Path=_REPLACE_STRING_.SafeGroupObj.SafeGroup, Converter={StaticResource EnumRadioConverter}, ConverterParameter=None}"" Visibility=""Collapsed""  IsEnabled=""False""/>
                <CheckBox x:Name=""m_safe_a"" Grid.Column=""0"" Grid.Row=""0"" Content=""a"" FontSize=""8"" IsChecked=""{Binding Path=_REPLACE_STRING_.SafeGroupObj.SafeGroup, Converter={StaticResource EnumRadioConverter}, ConverterParameter=セーフI}"" Visibility=""{Binding Path=IsChecked, Converter={StaticResource BooleanToVisibilityConverter}, ElementName=m_safe_a}"" IsEnabled=""False"" Template=""{StaticResource ControlTemplate_SafeButton}""/>
                <CheckBox x:Name=""m_safe_b"" Grid.Column=""1"" Grid.Row=""0"" Content=""b"" FontSize=""8"" IsChecked=""{Binding Path=_REPLACE_STRING_.SafeGroupObj.SafeGroup, Converter={StaticResource EnumRadioConverter}, ConverterParameter=セーフII}"" Visibility=""{Binding Path=IsChecked, Converter={StaticResource BooleanToVisibilityConverter}, ElementName=m_safe_b}"" IsEnabled=""False"" Template=""{StaticResource ControlTemplate_SafeButton}""/>
                <CheckBox x:Name=""m_safe_c"" Grid.Column=""0"" Grid.Row=""1"" Content=""c"" FontSize=""8"" IsChecked=""{Binding Path=_REPLACE_STRING_.SafeGroupObj.SafeGroup, Converter={StaticResource EnumRadioConverter}, ConverterParameter=録音}"" Visibility=""{Binding Path=IsChecked, Converter={StaticResource BooleanToVisibilityConverter}, ElementName=m_safe_c}"" IsEnabled=""False"" Template=""{StaticResource ControlTemplate_SafeButton}""/>
                <CheckBox x:Name=""m_safe_d"" Grid.Column=""1"" Grid.Row=""1"" Content=""d"" FontSize=""8"" IsChecked=""{Binding Path=_REPLACE_STRING_.SafeGroupObj.SafeGroup, Converter={StaticResource EnumRadioConverter}, ConverterParameter=ベーシック}"" Visibility=""{Binding Path=IsChecked, Converter={StaticResource BooleanToVisibilityConverter}, ElementName=m_safe_d}"" IsEnabled=""False"" Template=""{StaticResource ControlTemplate_SafeButton}""/>
            </Grid>
            <Ellipse x:Name=""m_mtxPointBack"" Visibility=""{Binding Path=_REPLACE_STRING_.IsMatrixOn, Converter={StaticResource BooleanToVisibilityConverter}}"" Fill=""#FF9E9E5D""  Stroke=""{x:Static Brushes.Black}"" StrokeThickness=""0.3"" Margin=""0"" HorizontalAlignment=""Center"" VerticalAlignment=""Center"" Width=""20"" Height=""20""/>
            <Ellipse x:Name=""m_mtxPoint"" Visibility=""{Binding Path=_REPLACE_STRING_.IsMatrixOn, Converter={StaticResource BooleanToVisibilityConverter}}""
                         Stroke=""{x:Static Brushes.Black}"" StrokeThickness=""0.3"" Margin=""0"" HorizontalAlignment=""Center"" VerticalAlignment=""Center"" Width=""20"" Height=""20"">
                <Ellipse.Fill>
                    <LinearGradientBrush x:Name=""m_brushGain"" EndPoint=""0,1"" StartPoint=""{Binding Path=_REPLACE_STRING_.Gain, Converter={StaticResource MatrixItemGainGradientConverter}}"">
                        <GradientStop Color=""#44000000"" Offset=""0""/>
                        <GradientStop Color=""#FFFFFF64"" Offset=""1""/>
                    </LinearGradientBrush>
                </Ellipse.Fill>
            </Ellipse>
            <TextBlock x:Name=""m_txtGain"" Text=""{Binding Path=_REPLACE_STRING_.GainText}"" HorizontalAlignment=""Center"" VerticalAlignment=""Center""/>

        </Grid>
        <DataTemplate.Triggers>
            <DataTrigger x:Name=""m_dtNumericalTrue"" Binding=""{Binding Path=_REPLACE_STRING_.Numerical}"" Value=""true"">
                <Setter TargetName=""m_txtGain"" Property=""Visibility"" Value=""Visible""/>
                <Setter TargetName=""m_mtxPoint"" Property=""Visibility"" Value=""Collapsed""/>
                <Setter TargetName=""m_mtxPointBack"" Property=""Visibility"" Value=""Collapsed""/>
            </DataTrigger>
            <DataTrigger x:Name=""m_dtNumericalFalse"" Binding=""{Binding Path=_REPLACE_STRING_.Numerical}"" Value=""false"">
                <Setter TargetName=""m_txtGain"" Property=""Visibility"" Value=""Hidden""/>
            </DataTrigger>

            <DataTrigger x:Name=""m_dtMatrixOnTrue"" Binding=""{Binding Path=_REPLACE_STRING_.IsMatrixOn}"" Value=""true"">
                <Setter TargetName=""m_txtGain"" Property=""Foreground"" Value=""White""/>
            </DataTrigger>
            <DataTrigger x:Name=""m_dtMatrixOnFalse"" Binding=""{Binding Path=_REPLACE_STRING_.IsMatrixOn}"" Value=""false"">
                <Setter TargetName=""m_txtGain"" Property=""Foreground"" Value=""Gray""/>
            </DataTrigger>

            <DataTrigger x:Name=""m_dtSafeGroupVisibleTrue"" Binding=""{Binding Path=_REPLACE_STRING_
.IsSafeGroupVisible}"" Value=""true"">
                <Setter TargetName=""m_gridSafe"" Property=""Visibility"" Value=""Visible""/>
            </DataTrigger>
            <DataTrigger x:Name=""m_dtSafeGroupVisibleFalse""  Binding=""{Binding Path=_REPLACE_STRING_.IsSafeGroupVisible}"" Value=""false"">
                <Setter TargetName=""m_gridSafe"" Property=""Visibility"" Value=""Collapsed""/>
            </DataTrigger>

        </DataTemplate.Triggers>
    </DataTemplate>";
            // Replace swaps every occurrence, so every binding in the template points at the
            // chosen column. When Numerical is true, the gain text shows and both ellipses
            // collapse; when it is false, the text is hidden. IsMatrixOn shows the ellipses and
            // turns the text white, or gray when false. Gain sets the gradient's start point
            // through its converter. Each check box is checked when SafeGroup matches its
            // converter parameter, shows only while checked, and is disabled. The clr-namespace
            // mappings name the assembly because XAML parsed at run time has no project to resolve
            // types from.
            string sFormatTemplate = strTemplate.Replace("_REPLACE_STRING_", strColBindingName);

            // WriteAllText creates or overwrites the file, so a file left behind by an earlier
            // call is replaced.
            File.WriteAllText(sFileName, sFormatTemplate);
            DataTemplate dt = null;
            try
            {
                // File.Open with only a mode opens the file without sharing, so the using block
                // must close the stream before the delete below, or the delete would fail.
                using (Stream s = File.Open(sFileName, FileMode.Open))
                {
                    // The cast throws if the root element is not a DataTemplate, and that
                    // exception also ends up in the catch.
                    dt = (DataTemplate)XamlReader.Load(s);
                }
                // This line runs only after a successful load, so the file from a failed parse
                // stays on disk until the next call overwrites it.
                File.Delete(sFileName);
            }
            catch (Exception ex)
            {

                // Parse, cast, open and delete errors all land here, and dt is left null.
                LoggingHelper.ErrorLog(ex);
            }
            // Callers must handle null, which is the only sign that loading failed.
            return dt;

        }
    }
}
