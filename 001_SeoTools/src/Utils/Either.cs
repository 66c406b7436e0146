using System;

namespace SeoTools.Utils
{
    /// <summary>
    /// Holds exactly one of two values. isFirst records which constructor ran, and Match calls only
    /// the function for that case.
    /// </summary>
    public class Either<TFirst, TSecond>
    {
        private readonly TFirst firstValue;
        private readonly TSecond secondValue;

        private readonly bool isFirst;

        public Either(TFirst first)
        {
            this.firstValue = first;
            this.isFirst = true;
        }

        public Either(TSecond second)
        {
            this.secondValue = second;
            this.isFirst = false;
        }

        /// <summary>
        /// Both functions must be non-null even though only one is called.
        /// </summary>
        public T Match<T>(Func<TFirst, T> firstFunc, Func<TSecond, T> secondFunc)
        {
            if (firstFunc == null)
                throw new ArgumentNullException("Expected firstFunc not to be null");
            if (secondFunc == null)
                throw new ArgumentNullException("Expected secondFunc not to be null");

            if (isFirst)
                return firstFunc(firstValue);
            else
                return secondFunc(secondValue);
        }

        /// <summary>
        /// Implicit conversions let a bare TFirst or TSecond be passed wherever an Either is
        /// expected.
        /// </summary>
        public static implicit operator Either<TFirst, TSecond>(TFirst first)
        {
            return new Either<TFirst, TSecond>(first);
        }

        public static implicit operator Either<TFirst, TSecond>(TSecond second)
        {
            return new Either<TFirst, TSecond>(second);
        }
    }

    /// <summary>
    /// Three-way choice built on the two-way type. The first case is stored directly, and the
    /// second or third is held in an inner Either&lt;TSecond, TThird&gt;.
    /// </summary>
    public class Either<TFirst, TSecond, TThird>
    {
        private readonly TFirst firstValue2;
        private readonly Either<TSecond, TThird> secondOrThirdValue;

        private readonly bool isFirst2;

        public Either(TFirst first)
        {
            this.firstValue2 = first;
            this.isFirst2 = true;
        }

        public Either(Either<TSecond, TThird> secondOrThird)
        {
            this.secondOrThirdValue = secondOrThird;
            this.isFirst2 = false;
        }

        /// <summary>
        /// Only firstFunc is checked here. When the value is not first, the inner Match checks
        /// secondFunc and thirdFunc.
        /// </summary>
        public T Match<T>(Func<TFirst, T> firstFunc, Func<TSecond, T> secondFunc, Func<TThird, T> thirdFunc)
        {
            if (firstFunc == null)
                throw new ArgumentNullException("Expected firstFunc not to be null");

            if (isFirst2)
                return firstFunc(firstValue2);
            else
                return secondOrThirdValue.Match(secondFunc, thirdFunc);
        }

        public static implicit operator Either<TFirst, TSecond, TThird>(TFirst first)
        {
            return new Either<TFirst, TSecond, TThird>(first);
        }

        public static implicit operator Either<TFirst, TSecond, TThird>(TSecond second)
        {
            // The cast uses the inner type's conversion, so the value becomes the inner Either's
            // first case.
            return new Either<TFirst, TSecond, TThird>((Either<TSecond, TThird>) second);
        }

        public static implicit operator Either<TFirst, TSecond, TThird>(TThird third)
        {
            // Here the value becomes the inner Either's second case.
            return new Either<TFirst, TSecond, TThird>((Either<TSecond, TThird>) third);
        }
    }
}
