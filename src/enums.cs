/*
 * Shared enums for movement direction, key card colour and speed levels.
 */
namespace Inferno {
    public enum Direction { Down, Left, Up, Right, None };
    public enum KeyCard { Red, Yellow, Green, Blue }
    public enum Speed : int { Slow = 2, Fast = 4, Turbo = 8 }
}
