/*
 * Checks that the question box shows the given text and hands back the button chosen, with the
 * Forms collection keeping these tests from running in parallel with other collections.
 */
using System.Windows.Forms;
using Dravelin.Shared.Forms;
using Xunit;

namespace Dravelin.Tests.Shared
{
    [Collection("Forms")]
    public class InvMessageBoxTests
    {
        [Fact]
        public void QuestionReturnsTheButtonClicked()
        {
            FormsDriver.Run(delegate
            {
                DialogResult result = DialogResult.None;
                // The test expects Answer to run the delegate, return the dialog's text and
                // dismiss it with No.
                string message = FormsDriver.Answer(delegate { result = InvMessageBox.ShowQuestion(null, "Save the changes?"); }, DialogResult.No);

                Assert.Equal("Save the changes?", message);
                Assert.Equal(DialogResult.No, result);
            });
        }
    }
}
