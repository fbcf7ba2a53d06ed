using System.Runtime.CompilerServices;

// The tests drive the install hooks with a stand-in for the process exit.
[assembly: InternalsVisibleTo("GameHub.Tests")]
