/*
 * Target platforms a version can be built, archived and published for.
 */
namespace FreeBuild
{
    public enum Platform
    {
        Win64,
        Win32,
        WebPlayer,
        x86,
        x64,
        AnyCPU,
    }
}
