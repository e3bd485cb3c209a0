// Stand-in for Unity's engine: Matrix4x4 (column vectors, m<row><column>).
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Matrix4x4 {
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
		public float this[int row, int column] {
			get {
				switch (row + column * 4) {
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set {
				switch (row + column * 4) {
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}
		public static Matrix4x4 zero { get { return new Matrix4x4(); } }
		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 }; } }
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
			Vector3 r = q * new Vector3(s.x, 0, 0), u = q * new Vector3(0, s.y, 0), f = q * new Vector3(0, 0, s.z);
			return new Matrix4x4 { m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z,
				m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1 };
		}
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar) {
			float c = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad / 2), d = zNear - zFar;
			return new Matrix4x4 { m00 = c / aspect, m11 = c, m22 = (zFar + zNear) / d, m23 = 2 * zFar * zNear / d, m32 = -1 };
		}
		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar) {
			return new Matrix4x4 { m00 = 2 / (right - left), m11 = 2 / (top - bottom), m22 = -2 / (zFar - zNear),
				m03 = -(right + left) / (right - left), m13 = -(top + bottom) / (top - bottom), m23 = -(zFar + zNear) / (zFar - zNear), m33 = 1 };
		}
		public Matrix4x4 inverse {
			get {
				double[,] a = new double[4, 8];
				for (int r = 0; r < 4; r++) { for (int c = 0; c < 4; c++) a[r, c] = this[r, c]; a[r, r + 4] = 1; }
				for (int c = 0; c < 4; c++) {
					int p = c;
					for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
					if (Math.Abs(a[p, c]) < 1e-12) return zero;
					for (int k = 0; k < 8; k++) { double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t; }
					double d = a[c, c];
					for (int k = 0; k < 8; k++) a[c, k] /= d;
					for (int r = 0; r < 4; r++) {
						if (r == c) continue;
						double f = a[r, c];
						for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k];
					}
				}
				Matrix4x4 m = new Matrix4x4();
				for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) m[r, c] = (float)a[r, c + 4];
				return m;
			}
		}
		public Vector3 MultiplyPoint3x4(Vector3 v) {
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z + m03, m10 * v.x + m11 * v.y + m12 * v.z + m13, m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}
		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++)
				m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
			return m;
		}
		/// <summary>
		/// Compares each element exactly, unlike Unity, whose == compares the columns as Vector4
		/// values and so tolerates tiny differences.
		/// </summary>
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b) {
			for (int i = 0; i < 16; i++) if (a[i % 4, i / 4] != b[i % 4, i / 4]) return false;
			return true;
		}
		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Matrix4x4 && this == (Matrix4x4)o; }
		public override int GetHashCode() { int h = 0; for (int i = 0; i < 16; i++) h = h * 31 + this[i % 4, i / 4].GetHashCode(); return h; }
		public override string ToString() {
			string s = "";
			for (int r = 0; r < 4; r++) s += string.Format(CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", this[r, 0], this[r, 1], this[r, 2], this[r, 3]);
			return s;
		}
	}
}
