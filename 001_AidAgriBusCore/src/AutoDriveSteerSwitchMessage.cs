namespace Aid.AgriBusCore
{
    /// <summary>
    /// The auto-drive switch as the steer status reports it (KAutoDriveSW). A press, the switch
    /// going from off to on, sets IsSwitchON until the reader clears it.
    /// </summary>
    public class AutoDriveSteerSwitchMessage
    {
        private byte _LastSwitchState;

        public bool IsSwitchON { get; set; }

        public void Update(byte switchState)
        {
            if (_LastSwitchState == 0 && switchState != 0)
            {
                IsSwitchON = true;
            }
            _LastSwitchState = switchState;
        }
    }
}
