/*
 * Small value types for integer and float points and for unsigned sizes, plus an internal
 * Optional<T> that pairs a value with a has-value flag. Reading an empty Optional throws instead
 * of returning a default.
 */
using System;

namespace ZendaDex.Api
{
    public struct Point2I
    {
        public int X;
        public int Y;
        public Point2I(int aX, int aY) { X = aX; Y = aY; }
        public override string ToString() { return string.Format("{0}, {1}", X, Y); }
    }

    public struct Point3F
    {
        public float X;
        public float Y;
        public float Z;

        public Point3F(float aX, float aY, float aZ) { X = aX; Y = aY; Z = aZ; }
        public override string ToString() { return string.Format("{0}, {1}, {2}", X, Y, Z); }
    }

    public struct Size2I 
    {
        public UInt32 Width;
        public UInt32 Height;
        public Size2I(UInt32 aWidth, UInt32 aHeight) { Width = aWidth; Height = aHeight; }
        public override string ToString() { return string.Format("{0} x {1}", Width, Height); }
    }

    /// <summary>
    /// A default Optional is empty. Assigning a value through the constructor, the setter or the
    /// implicit conversion marks it as present.
    /// </summary>
    struct Optional<T>
    {
        private bool mHasValue;
        private T mValue;

        public bool HasValue => mHasValue;
        public T Value
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// : this() zeroes both fields first, which a struct constructor needs before it may call
        /// an instance method.
        /// </summary>
        public Optional(T aValue) : this() => SetValue(aValue);

        public void Reset()
        {
            mHasValue = false;
            mValue = default(T);
        }

        private void SetValue(T aValue)
        {
            mHasValue = true;
            mValue = aValue;
        }

        private T GetValue()
        {
            if (!mHasValue)
                throw new InvalidOperationException();

            return mValue;
        }

        public static implicit operator Optional<T>(T aValue) => new Optional<T>(aValue);
        /// <summary>
        /// Converting an empty Optional to T throws InvalidOperationException, just like reading
        /// Value.
        /// </summary>
        public static implicit operator T(Optional<T> aOptional) => aOptional.GetValue();

        public override string ToString()
        {
            if (!mHasValue)
                return "<no value>";

            // A present but null value prints as an empty string, which is distinct from the "<no
            // value>" of an empty Optional.
            return mValue?.ToString() ?? string.Empty;
        }
    }
}
