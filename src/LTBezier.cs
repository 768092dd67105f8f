/*
 * Samples a cubic Bezier curve into a table of running chord lengths, so point returns positions
 * spaced evenly by distance along the curve rather than by curve parameter.
 */
using UnityEngine;

public class LTBezier {
	public float length;
	
	private Vector3 a;
	private Vector3 aa;
	private Vector3 bb;
	private Vector3 cc;
	
	private float len;
	private float[] arcLengths;
	
	public LTBezier( Vector3 a, Vector3 b, Vector3 c, Vector3 d, float precision ){
		this.a = a;
		// aa, bb, cc and a are the cubic, square, linear and constant coefficients, evaluated by
		// bezierPoint.
		this.aa = -a + 3.0f*(b - c) + d;
		this.bb = 3.0f*(a + c) - 6.0f*b;
		this.cc = 3.0f*(b - a);
		
		// precision 0.05 gives len 20: 20 chords and 21 running totals, the last equal to length.
		len = 1.0f/precision;
		arcLengths = new float[(int)len+1];
		arcLengths[0] = 0;

		Vector3 ds;
		float clen = 0;
		Vector3 old = a;
		for(int i = 1; i <= len; i++){
			ds = bezierPoint(i*precision);
			clen += (old-ds).magnitude;
			arcLengths[i] = clen;
			old = ds;
		}
		this.length = clen;
		
	}
	
	private float map(float u){
		// Turns a fraction of the total length into a target distance; the search and step-back
		// settle on the last sample below it.
		float targetLength = u*arcLengths[(int)len];
		int low = 0;
		int high = (int)len;
		int index = 0;
		while (low < high) {
			index = low + ((int)((high-low) / 2.0f) | 0);
			if(arcLengths[index] < targetLength){
				low = index + 1;
			}else{
				high = index;
			}
		}
		if(arcLengths[index] > targetLength){
			index--;
		}
		if(index < 0) index = 0;
		// Interpolates inside that chord: with len 20 and target 5 between samples 7 (4.6) and 8
		// (5.2), the result is (7 + 0.4/0.6)/20 ≈ 0.383.
		return (index + (targetLength - arcLengths[index]) / (arcLengths[index+1] - arcLengths[index]))/len;
	}
	
	private Vector3 bezierPoint(float t){
		return ((aa * t + bb) * t + cc) * t + this.a;
	}
	
	public Vector3 point(float t){
		return bezierPoint(map(t));
	}
}
