/*
 * Event data that carries a nickname and an email address for sign-up handlers.
 */
using System;
namespace Aid.AgriBusConnect
{
    public class ConnectSignUpEventArgs : EventArgs
    {
        public string Nickname { get; set; }
        public string Email { get; set; }
    }
}
