// Stand-in for the WebGL movie-texture player plug-in: the component that the game's intro and
// logo players hold for WebGL builds; the desktop game never plays through it.
using UnityEngine;

public class WebGLMovieTexturePlayer : MonoBehaviour
{
}
