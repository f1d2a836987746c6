/*
 * Empty base for contexts passed between workers; its parameterless constructor satisfies the
 * new() constraint.
 */
namespace FreeBuild.Context
{
    public class IContext
    {
        public IContext() { }
    }
}
