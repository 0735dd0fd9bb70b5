/*
 * STAND-IN for the Aspose.Email NuGet package (a paid licence key is needed, so it is not used here).
 * MBOXFileReader.cs imports Aspose.Email and Aspose.Email.Mime but calls no member of them:
 * this file only declares the two namespaces so that those using lines compile.
 */
namespace Aspose.Email
{
}

namespace Aspose.Email.Mime
{
}
