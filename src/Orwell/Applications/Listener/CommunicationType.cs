/*
 * The kinds of communication a message can be; Mail is the only one.
 */
namespace Orwell.Applications.Listener
{
    public enum CommunicationType
    {
        Mail
    }
}
