/*
 * Holds one allowed child entry (its id, whether it is optional and a maximum count) and gives it
 * value equality, so entries with the same three values compare and hash alike.
 */
using System;
using System.Collections.Generic;

namespace PC_Config_Software.LibraryLoaders
{
    /// <summary>
    /// Stores the child ID for use in the resolve child method, and 
    /// how many of them are allowed.
    /// </summary>
    public class ChildNode : IEquatable<ChildNode>
    {
        /// <summary>
        /// The ids of the child modes allowed by the parent nodes
        /// </summary>
        public string ChildId
        {
            get;
            set;
        }

        public bool Optional { get; set; }
        public int MaxNumber { get; set; }

        public ChildNode()
        { }

        public ChildNode(string childID, int maxNumber, bool optional = false)
        {

            ChildId = childID;
            Optional = optional;
            MaxNumber = maxNumber;
        }


        /// <summary>
        /// Matches only another ChildNode with equal ChildId, Optional and MaxNumber; a null or
        /// non-ChildNode argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            ChildNode childNode = obj as ChildNode;

            return childNode != null &&
                   ChildId == childNode.ChildId &&
                   Optional == childNode.Optional &&
                   MaxNumber == childNode.MaxNumber;
        }

        /// <summary>
        /// Combines all three compared fields so equal nodes share a hash; a null ChildId hashes to
        /// 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -1746167059;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ChildId);
            hashCode = hashCode * -1521134295 + Optional.GetHashCode();
            hashCode = hashCode * -1521134295 + MaxNumber.GetHashCode();
            return hashCode;
        }

        public bool Equals(ChildNode other)
        {
            // Routes through the object overload so both Equals paths share one rule.
            return this.Equals((object)other);
        }

        public static bool operator ==(ChildNode left, ChildNode right)
        {
            // The default comparer settles null cases itself, so two nulls are equal without
            // calling Equals.
            return EqualityComparer<ChildNode>.Default.Equals(left, right);
        }

        public static bool operator !=(ChildNode left, ChildNode right)
        {
            return !(left == right);
        }
    }
}
