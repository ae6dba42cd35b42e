/*
 * Describes a dialog to show: caption, message, two choice labels, a checkbox label, an optional
 * timeout and the default choice.
 */
namespace VELLATIA.Models
{
    public class MessageBoxModel
    {
        public string Caption { get; set; }
        public string Message { get; set; }
        public string Pick1 { get; set; }
        public string Pick2 { get; set; }
        public string CheckBoxContent { get; set; }

        public bool Timed { get; set; }
        public int Timeout { get; set; }

        public int DefaultPick { get; set; }
    }
}
