/*
 * Names the asset root folders: Lua, HTML, maps, textures, fonts, shaders, atlases, views, sounds,
 * music and effects.
 */
namespace Assets.Script.Tools
{
    public enum StreamAssetRoot
    {
        LUA_ROOT, HTML_ROOT, MAP2D_ROOT, TEXTURE_ROOT, FONT_ROOT, SHADER_ROOT, UIATLASTEX_ROOT,
        UIVIEW_ROOT, SOUND_ROOT, MUSIC_ROOT, EFFECT_ROOT, max
    }
}
