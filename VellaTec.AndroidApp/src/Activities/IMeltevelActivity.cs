/*
 * Contract for an activity exposing its current culture and showing or hiding a busy indicator.
 */
using System.Globalization;

namespace VellaTec.AndroidApp.Activities
{
    public interface IMeltevelActivity
    {
        // Properties
        CultureInfo CurrentCulture { get; }


        // Methodes
        void ShowBusyIndicator();

        void HideBusyIndicator();
    }
}
