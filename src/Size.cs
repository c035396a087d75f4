/// <summary>
/// Holds a float width and height with value equality: Equals and == compare both fields exactly,
/// and != is true when either differs. Arithmetic works per component: + and - combine two sizes,
/// unary - negates both, and * and / scale both by a float, with * taking the scalar on either
/// side. For example, (4, 2) * 0.5 gives (2, 1). Dividing by zero follows float rules.
/// </summary>
public struct Size {
	public float width;
	public float height;

	public Size (float w, float h) {
		this.width = w;
		this.height = h;
	}

	public static Size zero {
		get {
			return new Size (0, 0);
		}
	}

	public override bool Equals(object other) {
		if (!(other is Size)) {
			return false;
		}
		return width == ((Size)other).width && height == ((Size)other).height;
	}

	public override int GetHashCode() {
		return base.GetHashCode ();
	}


	#region Operators
	public static Size operator +(Size a, Size b) {
		return new Size (a.width + b.width, a.height + b.height);
	}

	public static Size operator /(Size a, float d) {
		return new Size (a.width / d, a.height / d);
	}

	public static bool operator ==(Size lhs, Size rhs) {
		return (lhs.width == rhs.width) && (lhs.height == rhs.height);
	}

	public static bool operator !=(Size lhs, Size rhs) {
		return (lhs.width != rhs.width) || (lhs.height != rhs.height);
	}

	public static Size operator *(float d, Size a) {
		return new Size (a.width * d, a.height * d);
	}

	public static Size operator *(Size a, float d) {
		return new Size (a.width * d, a.height * d);
	}

	public static Size operator -(Size a, Size b) {
		return new Size (a.width - b.width, a.height - b.height);
	}

	public static Size operator -(Size a) {
		return new Size (-a.width, -a.height);
	}
	#endregion
}
