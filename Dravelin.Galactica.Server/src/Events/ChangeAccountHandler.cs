/*
 * Handler signature for events carrying ChangeAccountEventArgs.
 */
namespace Dravelin.Galactica.Server.Events
{
    public delegate void ChangeAccountHandler(object sender, ChangeAccountEventArgs args);
}
