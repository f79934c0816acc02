namespace FileRecoveryWizard.Registration
{
    /// <summary>
    /// The licence check behind RegVerify: 0 registered, 1 trial.
    /// </summary>
    public class KeyVerify
    {
        public int IsRegistered()
        {
            string key = Settings.settings != null ? Settings.settings.RegKey : "";
            if (new WelteTor().getHash(key))
                return 0;
            return 1;
        }
    }
}
