/// <summary>
/// Bundles an EaseAnimator2D curve with a Graph and a rate. The four static presets use the
/// one-argument constructor, which defaults the graph to Graph.Pow with rate 2, while the
/// three-argument constructor sets all three.
/// </summary>
public struct Easing
{
	public EaseAnimator2D ease;
	public Graph graph;
	public float rate;
	public static Easing linear {
		get {
			return new Easing (EaseAnimator2D.linear);
		}
	}
	public static Easing easeIn {
		get {
			return new Easing (EaseAnimator2D.easeIn);
		}
	}
	public static Easing easeOut {
		get {
			return new Easing (EaseAnimator2D.easeOut);
		}
	}
	public static Easing easeInOut {
		get {
			return new Easing (EaseAnimator2D.easeInOut);
		}
	}
	public Easing (EaseAnimator2D e, Graph g, float r)
	{
		this.ease = e;
		this.graph = g;
		this.rate = r;
	}
	public Easing (EaseAnimator2D e)
	{
		this.ease = e;
		this.graph = Graph.Pow;
		this.rate = 2;
	}
}
