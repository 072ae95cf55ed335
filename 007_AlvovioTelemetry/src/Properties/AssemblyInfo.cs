using System.Runtime.CompilerServices;

// The tests reach the upload helpers and request builders, which are internal.
[assembly: InternalsVisibleTo("Alvovio.Tests")]
