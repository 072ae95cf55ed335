/*
 * Byte-backed kinds of server component: Role, RoleService or Feature.
 */
namespace AIM_InstallReadinessCheck.ServerComponents
{
    internal enum ServerComponentFeatureType : byte
    {
        Role, RoleService, Feature
    }
}
