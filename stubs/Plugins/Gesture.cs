// Stand-in for the gesture library's data types: the direction of a swipe and the data of a gesture,
// plain values that gesture processors receive.
public class Gesture
{
	public enum Directions
	{
		Left,
		Right,
		UpLeft,
		UpRight,
		DownLeft,
		DownRight
	}

	public class GestureData
	{
		public Directions direction;
	}
}
