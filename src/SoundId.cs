/// <summary>
/// Indices into Sound.sfxClipNames of the sounds played by name. The code also plays fixed ids:
/// 0 target hit, 1 shot, 2 toggle, 3 click, 5 lines fading in, 11 tap.
/// </summary>
public enum SoundId { COLLIDE = 4, ERASER_IN = 6, ERASER_OUT = 7, PINBALL = 8 }
