using System.Runtime.CompilerServices;

// The tests call internal members as the program does (Signatures.Init() at start).
[assembly: InternalsVisibleTo("FileRecoveryWizard.Tests")]
