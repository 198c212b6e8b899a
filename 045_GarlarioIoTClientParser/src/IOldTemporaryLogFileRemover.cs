/*
 * Contract with one method to schedule removal of old temporary log files.
 */
namespace Garlario.IoT.Client.Parser;
public interface IOldTemporaryLogFileRemover
{
    void ScheduleDeletionOfOldTemporaryLogFiles();
}
