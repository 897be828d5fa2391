//A span of values, from min to max
public class Range {

	public float min;
	public float max;

	public Range(float min, float max){
		this.min = min;
		this.max = max;
	}
}
