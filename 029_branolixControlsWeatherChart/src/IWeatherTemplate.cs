/*
 * Declares what a weather view offers: a logo click event, an animation switch and an update hook.
 */
namespace branolix.Controls.WeatherChart
{
    using System;

    public interface IWeatherTemplate
    {
        event EventHandler LogoClicked;

        bool UseAnimation { get; set; }

        void OnWeatherUpdated(EventArgs e);
    }
}
