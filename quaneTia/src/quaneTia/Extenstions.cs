/*
 * Adds a Label extension that sets its text and visibility in one call.
 */
namespace quaneTia {
    static class Extenstions {
        public static void SetLabel(this System.Windows.Forms.Label label, bool isVisible, string text) {
            label.Text = text;
            label.Visible = isVisible;
        }
    }
}
