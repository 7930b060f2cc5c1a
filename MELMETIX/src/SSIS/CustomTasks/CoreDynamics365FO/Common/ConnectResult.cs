/*
 * The outcome of a connection test against a cloud source: IsSuccess tells whether the service
 * could be reached and accepted the credentials.
 */
namespace MELMETIX.SSIS.CustomTasks.Models
{
    public class ConnectResult
    {
        public bool IsSuccess { get; set; }
    }
}
