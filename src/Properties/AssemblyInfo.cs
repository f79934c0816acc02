using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("FileRecoveryWizard.Tests")]
