namespace VALRADOR.Data {
    using System;

    /// <summary>Defines the GuidObject base object.</summary>
    public class GuidObject {
        /// <summary>Defines the unique Guid identifier for the object.</summary>
        private readonly Guid id;

        /// <summary>Initializes a new instance of the <see cref="GuidObject"/> class.</summary>
        public GuidObject()
            : this(Guid.NewGuid()) { }

        /// <summary>Initializes a new instance of the <see cref="GuidObject"/> class.</summary>
        /// <param name="id">Defines the unique identifier to assign to the object.</param>
        public GuidObject(Guid id) {
            this.id = id;
        }

        /// <summary>Gets the unique identifier of the object.</summary>
        public Guid Id {
            get { return id; }
        }

        /// <summary>Defines the equals operator to use determining
        /// if the left and right GuidObjects are equal.</summary>
        /// <param name="left">Defines the left side GuidObject.</param>
        /// <param name="right">Defines the right side GuidObject.</param>
        /// <returns>True if the objects are equal, false if they are not.</returns>
        public static bool operator ==(GuidObject left, GuidObject right) {
            // Covers two nulls and the same instance without calling Equals.
            if (ReferenceEquals(left, right)) {
                return true;
            }

            // The cast to object avoids calling this operator again, which would recurse without
            // end.
            if ((object)left == null) { // or if (left is null) in C# 7
                return false;
            }

            return left.Equals(right);
        }

        /// <summary>Defines the not equals operator to use determining
        /// if the left and right GuidObjects are not equal.</summary>
        /// <param name="left">Defines the left side GuidObject.</param>
        /// <param name="right">Defines the right side GuidObject.</param>
        /// <returns>True if the objects are not equal, false if the are not.</returns>
        public static bool operator !=(GuidObject left, GuidObject right) {
            // Mirrors the equality operator so that != is always the negation of ==.
            if (ReferenceEquals(left, right)) {
                return false;
            }

            if ((object)left == null) {
                return true;
            }

            return !left.Equals(right);
        }

        /// <summary>Checks if the object is equal to the compare object.</summary>
        /// <param name="obj">Defines the object to compare.</param>
        /// <returns>True if the objects are equal false if they are not.</returns>
        public override bool Equals(object obj) {
            // Equality rests only on Id, so two instances built with the same Guid compare equal
            // even when other state differs.
            return (obj is GuidObject) && (((GuidObject)obj).Id == Id);
        }

        /// <summary>Overrides the <see cref="GetHashCode" /> method to use
        /// the Guid hash code in place of the object.</summary>
        /// <returns>The Guid's hash code.</returns>
        public override int GetHashCode() {
            // Hashing the Guid keeps the hash in step with Equals for dictionaries and sets.
            return Id.GetHashCode();
        }
    }
}
