/*
 * Carries an error flag and message: the parameterless constructor starts clear with an empty
 * message, while the text constructor and SetError both raise the flag and store the text.
 */
namespace Accelerator.Utilities
{
    public class ErrorObject
    {
        private bool isError;
        private string errorMessage;

        public ErrorObject()
        {
            isError = false;
            errorMessage = "";
        }

        public ErrorObject(string ErrorText)
        {
            isError = true;
            errorMessage = ErrorText;
        }

        public void SetError(string ErrorText)
        {
            isError = true;
            errorMessage = ErrorText;
        }

        public bool Error
        {
            get { return isError; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
        }
    }
}
