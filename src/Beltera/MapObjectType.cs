/*
 * Kinds of map object; their order indexes GameManger's MapTags.
 */
namespace Beltera
{
    public enum MapObjectType
    {
        Monster,
        Npc,
        Box,
        Ad,
    }
}
