namespace branolix.Widget.AnalogClock {
    using System;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// The clock face: its DataContext is the current time, renewed every second, and the hands
    /// and the weekday are bound to it through the converters.
    /// </summary>
    public partial class UserControl1 : UserControl {

        public UserControl1() {
            this.InitializeComponent();
            this.DataContext = DateTime.Now;
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, e) => this.DataContext = DateTime.Now;
            timer.Start();
        }
    }
}
