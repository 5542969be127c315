using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;

[assembly: log4net.Config.XmlConfigurator(ConfigFile="DisplayEinsLog.config", Watch=true)]
namespace syroto.Garlador.Display.UserControls.Abfahrtsmonitor {
  /// <summary>
  /// Interaction logic for AbfahrtsmonitorView.xaml
  /// </summary>
  public partial class AbfahrtsmonitorView : UserControl {

    /// <summary>
    /// Logger is per declaring type, so messages from this control can be filtered separately from
    /// the converters, which each create their own.
    /// </summary>
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    #region Design Liste
    /// <summary>
    /// Category groups these properties in the designer's property grid; the Liste properties are
    /// bound by ElementName=userControl in the row template, so a rename must also change the XAML.
    /// </summary>
    [Category("Design Liste")]
    public System.Windows.Media.Brush BgListEven {
      get { return (System.Windows.Media.Brush)GetValue(BgListEvenProperty); }
      set { SetValue(BgListEvenProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BgListEven.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BgListEvenProperty =
        DependencyProperty.Register("BgListEven", 
                                     typeof(Brush), 
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(60, 60, 60))));

    /// <summary>
    /// Applied by the AlternationIndex trigger to every second row (index 1 with AlternationCount
    /// 2), while BgListEven is the style's base background.
    /// </summary>
    [Category("Design Liste")]
    public System.Windows.Media.Brush BgListOdd {
      get { return (System.Windows.Media.Brush)GetValue(BgListOddProperty); }
      set { SetValue(BgListOddProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BgListOdd.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BgListOddProperty =
        DependencyProperty.Register("BgListOdd",
                                     typeof(Brush), 
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(115, 115, 115))));

    /// <summary>
    /// Used for line, destination and platform text in each row and also for the fallback text, so
    /// one change affects both.
    /// </summary>
    [Category("Design Liste")]
    public System.Windows.Media.Brush FgLine1 {
      get { return (System.Windows.Media.Brush)GetValue(FgLine1Property); }
      set { SetValue(FgLine1Property, value); }
    }

    // Using a DependencyProperty as the backing store for FgLine1.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty FgLine1Property =
        DependencyProperty.Register("FgLine1",
                                     typeof(Brush), 
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(50, 50, 100))));

    /// <summary>
    /// Only colours the countdown text; when AbfahrtIn is empty the icon is shown in its place and
    /// this brush has no effect.
    /// </summary>
    [Category("Design Liste")]
    public System.Windows.Media.Brush FgLine2 {
      get { return (System.Windows.Media.Brush)GetValue(FgLine2Property); }
      set { SetValue(FgLine2Property, value); }
    }

    // Using a DependencyProperty as the backing store for FgLine2.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty FgLine2Property =
        DependencyProperty.Register("FgLine2",
                                     typeof(Brush),
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 0, 0))));

    /// <summary>
    /// Has no visible effect while BorderListItem keeps its default thickness of 0.
    /// </summary>
    [Category("Design Liste")]
    public System.Windows.Media.Brush BorderListItemColor {
      get { return (System.Windows.Media.Brush)GetValue(BorderListItemColorProperty); }
      set { SetValue(BorderListItemColorProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BorderListItemColor.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BorderListItemColorProperty =
        DependencyProperty.Register("BorderListItemColor", 
                                     typeof(Brush), 
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));

    [Category("Design Liste")]
    public System.Windows.Thickness BorderListItem {
      get { return (System.Windows.Thickness)GetValue(BorderListItemProperty); }
      set { SetValue(BorderListItemProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BorderListItem.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BorderListItemProperty =
        DependencyProperty.Register("BorderListItem", 
                                     typeof(Thickness), 
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new Thickness(0)));

    /// <summary>
    /// Number of equal rows that ZeilenLB divides its height into.
    /// </summary>
    [Category("Design Liste")]
    public int Zeilenanzahl {
      get { return (int)GetValue(ZeilenanzahlProperty); }
      set { SetValue(ZeilenanzahlProperty, value); }
    }

    // Using a DependencyProperty as the backing store for Zeilenanzahl.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ZeilenanzahlProperty =
        DependencyProperty.Register("Zeilenanzahl", typeof(int), typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(5));

    /// <summary>
    /// 0 selects the base icon resources; a value above 0 is appended to the resource key by
    /// eVTypToDrawingImage, for example 2 turns "Iconbusbild" into "Iconbusbild2".
    /// </summary>
    [Category("Design Liste")]
    public int Iconset {
      get { return (int)GetValue(IconsetProperty); }
      set { SetValue(IconsetProperty, value); }
    }

    // Using a DependencyProperty as the backing store for Iconset.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IconsetProperty =
        DependencyProperty.Register("Iconset", 
                                     typeof(int), 
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(0));

    /// <summary>
    /// Shared by the header grid and every row template so the platform column lines up; the
    /// default 1* gives it one part against 2*, 6* and 2* for the other columns.
    /// </summary>
    [Category("Design Liste")]
    public System.Windows.GridLength SteigSpalteWidth {
      get { return (System.Windows.GridLength)GetValue(SteigSpalteWidthProperty); }
      set { SetValue(SteigSpalteWidthProperty, value); }
    }

    // Using a DependencyProperty as the backing store for SteigSpalteWidth.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty SteigSpalteWidthProperty =
      DependencyProperty.Register("SteigSpalteWidth", 
                                     typeof(GridLength),
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
    #endregion

    #region Design Header
    /// <summary>
    /// Header colours and border are bound by ElementName=userControl in the header Border.
    /// </summary>
    [Category("Design Header")]
    public System.Windows.Media.Brush BgHeader {
      get { return (System.Windows.Media.Brush)GetValue(BgHeaderProperty); }
      set { SetValue(BgHeaderProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BgHeader.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BgHeaderProperty =
        DependencyProperty.Register("BgHeader", 
                                     typeof(Brush), 
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0,0,40))));

    [Category("Design Header")]
    public System.Windows.Media.Brush FgHeader {
      get { return (System.Windows.Media.Brush)GetValue(FgHeaderProperty); }
      set { SetValue(FgHeaderProperty, value); }
    }

    // Using a DependencyProperty as the backing store for FgHeader.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty FgHeaderProperty =
        DependencyProperty.Register("FgHeader", 
                                     typeof(Brush),
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(50, 50, 40))));

    [Category("Design Header")]
    public System.Windows.Media.Brush BorderHeaderColor {
      get { return (System.Windows.Media.Brush)GetValue(BorderHeaderColorProperty); }
      set { SetValue(BorderHeaderColorProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BorderHeaderColor.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BorderHeaderColorProperty =
        DependencyProperty.Register("BorderHeaderColor", 
                                     typeof(Brush), 
                                     typeof(AbfahrtsmonitorView), 
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));

    /// <summary>
    /// Default 0 hides the header border regardless of BorderHeaderColor.
    /// </summary>
    [Category("Design Header")]
    public System.Windows.Thickness BorderHeader {
      get { return (System.Windows.Thickness)GetValue(BorderHeaderProperty); }
      set { SetValue(BorderHeaderProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BorderHeader.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BorderHeaderProperty =
        DependencyProperty.Register("BorderHeader", 
                                     typeof(Thickness), 
                                     typeof(AbfahrtsmonitorView), 
                                     new PropertyMetadata(new Thickness(0)));
    #endregion

    #region Design Footer
    /// <summary>
    /// Bound by the footer Border; the footer text and ticker use FgFooter.
    /// </summary>
    [Category("Design Footer")]
    public System.Windows.Media.Brush BgFooter {
      get { return (System.Windows.Media.Brush)GetValue(BgFooterProperty); }
      set { SetValue(BgFooterProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BgFooter.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BgFooterProperty =
        DependencyProperty.Register("BgFooter",
                                     typeof(Brush),
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 0, 40))));

    [Category("Design Footer")]
    public System.Windows.Media.Brush FgFooter {
      get { return (System.Windows.Media.Brush)GetValue(FgFooterProperty); }
      set { SetValue(FgFooterProperty, value); }
    }

    // Using a DependencyProperty as the backing store for FgFooter.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty FgFooterProperty =
        DependencyProperty.Register("FgFooter", 
                                     typeof(Brush), 
                                     typeof(AbfahrtsmonitorView),
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(50, 50, 0))));

    [Category("Design Footer")]
    public System.Windows.Media.Brush BorderFooterColor {
      get { return (System.Windows.Media.Brush)GetValue(BorderFooterColorProperty); }
      set { SetValue(BorderFooterColorProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BorderFooterColor.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BorderFooterColorProperty =
        DependencyProperty.Register("BorderFooterColor", 
                                     typeof(Brush), 
                                     typeof(AbfahrtsmonitorView), 
                                     new PropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));

    /// <summary>
    /// Default 0 hides the footer border regardless of BorderFooterColor.
    /// </summary>
    [Category("Design Footer")]
    public System.Windows.Thickness BorderFooter {
      get { return (System.Windows.Thickness)GetValue(BorderFooterProperty); }
      set { SetValue(BorderFooterProperty, value); }
    }

    // Using a DependencyProperty as the backing store for BorderFooter.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty BorderFooterProperty =
        DependencyProperty.Register("BorderFooter",
                                     typeof(Thickness), 
                                     typeof(AbfahrtsmonitorView), 
                                     new PropertyMetadata(new Thickness(0)));
    #endregion

    /// <summary>
    /// The message is logged before InitializeComponent, so it appears even if loading the XAML
    /// throws.
    /// </summary>
    public AbfahrtsmonitorView() {
      log.Debug("UCAbfahrtsmonitorWPF Init");
      this.InitializeComponent();
    }
   
    /// <summary>
    /// Setzt Fallbacktext, falls noch keine Informationen vorliegen
    /// </summary>
    private void SetDefaultText() {
      // Assigning a DataContext here raises DataContextChanged again and re-enters this method;
      // the second pass finds it non-null and only updates visibility.
      if (this.DataContext == null) {
        this.DataContext = new AbfahrtsmonitorViewModel();
      }
      // Items.Count reflects the bound ZeilenListe collection; an empty or null source shows the
      // fallback text in the same grid row instead of the list.
      if (ZeilenLB.Items.Count == 0) {
        ZeilenLB.Visibility = Visibility.Hidden;
        FallbacktextVB.Visibility = Visibility.Visible;
      } else {
        ZeilenLB.Visibility = Visibility.Visible;
        FallbacktextVB.Visibility = Visibility.Hidden;
      }
    }

    /// <summary>
    /// Runs when the view model is first set or replaced, so the fallback check also covers the
    /// case where no data has arrived yet.
    /// </summary>
    private void ZeilenLB_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
      log.DebugFormat("ZeilenLB_DataContextChanged: {0}", e.NewValue);
      SetDefaultText();
    }

    /// <summary>
    /// SourceUpdated and TargetUpdated are only raised because the ItemsSource binding sets
    /// NotifyOnSourceUpdated and NotifyOnTargetUpdated; without those flags the visibility would
    /// not follow a reassigned ZeilenListe.
    /// </summary>
    private void ZeilenLB_SourceUpdated(object sender, DataTransferEventArgs e) {
      log.DebugFormat("ZeilenLB_SourceUpdated: {0}", e.Source.ToString());
      SetDefaultText();
    }

    private void ZeilenLB_TargetUpdated(object sender, DataTransferEventArgs e) {
      log.DebugFormat("ZeilenLB_TargetUpdated: {0}", e.Source.ToString());
      SetDefaultText();
    }
  }
}
