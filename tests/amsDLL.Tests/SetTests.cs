/*
 * Tests drive a set of unsigned keys through raw pointers. They allocate a 16-byte set block,
 * hand-link 32-byte nodes into a four-key tree and fill in the set's root, extreme-node and count
 * fields directly. The tests then check lower and upper bounds, in-order walks in both directions,
 * distance and key comparison. They also check that a step past either end, or a comparison across
 * two sets, sets errno to EINVAL without moving the iterator.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using StdLib;
using Xunit;

public unsafe class SetTests
{
    /// <summary>
    /// libc errno values read back through Marshal.GetLastWin32Error.
    /// </summary>
    private const int EBADF = 9, EINVAL = 22;

    /// <summary>
    /// close(-1) fails with EBADF, which sets the last error before a checked call, so any EINVAL
    /// seen afterwards can only come from that call.
    /// </summary>
    [DllImport("libc", SetLastError = true)] private static extern int close(int fd);

    private static UIntSet* NewSet() => Module1.SetConstruct((UIntSet*)Memory.Block(16), null, null);

    /// <summary>
    /// The set keeps its head node pointer at byte offset 4 of its block.
    /// </summary>
    private static TreeNodeBase._Node* Head(UIntSet* set) => *(TreeNodeBase._Node**)((byte*)set + 4);

    private static TreeNodeBase._Node* NewNode(UIntSet* set, uint key, TreeNodeBase._Node* parent)
    {
        var node = (TreeNodeBase._Node*)Module1.@new(32);
        return Module1.NodeConstruct(node, Head(set), parent, Head(set), &key, 0);
    }

    // The set {10, 20, 25, 30}: 20 at the root, 25 left of 30.
    private static UIntSet* NewSetOfFour()
    {
        UIntSet* set = NewSet();
        // The root's parent is the head node. Further down, the head-node and rightmost fields are
        // pointed at 10 and 30, the smallest and largest keys, and the count at byte 12 is set to
        // 4 by hand.
        var root = NewNode(set, 20, Head(set));
        var left = NewNode(set, 10, root);
        var right = NewNode(set, 30, root);
        *Module1.NodeLeft(root) = left;
        *Module1.NodeRight(root) = right;
        *Module1.NodeLeft(right) = NewNode(set, 25, right);
        *Module1.SetRoot(set) = root;
        *Module1.SetHeadNode(set) = left;
        *Module1.SetRightmost(set) = right;
        *(int*)((byte*)set + 12) = 4;
        return set;
    }

    private static UIntSet.iterator LowerBound(UIntSet* set, uint key)
    {
        UIntSet.iterator it;
        // The bound is written through the out pointer rather than returned.
        Module1.SetLowerBound(set, &it, &key);
        return it;
    }

    private static UIntSet.iterator End(UIntSet* set)
    {
        UIntSet.iterator it;
        Module1.SetEnd(set, &it);
        return it;
    }

    /// <summary>
    /// Reads the key of the node that the iterator refers to, viewing the same bytes as a const
    /// iterator.
    /// </summary>
    private static uint Key(UIntSet.iterator it) => *Module1.NodeKey(Module1.IteratorNode((UIntSet.const_iterator*)&it));

    private static bool Equal(UIntSet.iterator a, UIntSet.iterator b) => Module1.IteratorEqual((UIntSet.const_iterator*)&a, (UIntSet.const_iterator*)&b);

    [Fact]
    public void TheSetFindsBoundsAndWalksInKeyOrder()
    {
        UIntSet* set = NewSetOfFour();
        uint key = 20;
        UIntSet.iterator upper;
        // The upper bound of 20 is the first key greater than 20, which is 25, while the lower
        // bounds of 15 and 20 both give 20.
        Module1.SetUpperBound(set, &upper, &key);
        Assert.Equal(25u, Key(upper));
        Assert.Equal(20u, Key(LowerBound(set, 15)));
        Assert.Equal(20u, Key(LowerBound(set, 20)));

        var keys = new List<uint>();
        // The lower bound of 0 is the smallest key, 10, so the loop visits every key up to end.
        UIntSet.iterator it = LowerBound(set, 0), end = End(set);
        for (; Module1.IteratorNotEqual((UIntSet.const_iterator*)&it, (UIntSet.const_iterator*)&end); Module1.IteratorIncrement(&it))
            keys.Add(Key(it));
        Assert.Equal(new uint[] { 10, 20, 25, 30 }, keys);
        // From end, two decrements give 30 and then 25. The next decrement gives 20, and an
        // increment returns to 25.
        for (int i = 0; i < 2; i++)
        {
            Module1.ConstIteratorDecrement((UIntSet.const_iterator*)&it);
            keys.Add(Key(it));
        }
        Module1.IteratorDecrement(&it);
        keys.Add(Key(it));
        Module1.ConstIteratorIncrement((UIntSet.const_iterator*)&it);
        keys.Add(Key(it));
        Assert.Equal(new uint[] { 10, 20, 25, 30, 30, 25, 20, 25 }, keys);

        uint distance = 0;
        // Four steps lead from the first key to end.
        Module1.IteratorDistance(LowerBound(set, 0), End(set), &distance);
        Assert.Equal(4u, distance);
        uint less = 1, more = 2;
        Assert.True(Module1.KeyLess(null, &less, &more) && !Module1.KeyLess(null, &more, &less));

        Module1.SetErase(set, *Module1.SetRoot(set));
        Module1.SetErase(set, Head(set));
    }

    [Fact]
    public void BoundsPastTheKeysGiveTheEnd()
    {
        UIntSet* empty = NewSet();
        // A lower bound on an empty set, a lower bound above the largest key (31) and the upper
        // bound of the largest key (30) all give end.
        Assert.True(Equal(LowerBound(empty, 1), End(empty)));
        UIntSet* set = NewSetOfFour();
        Assert.True(Equal(LowerBound(set, 31), End(set)));
        uint key = 30;
        UIntSet.iterator upper;
        Module1.SetUpperBound(set, &upper, &key);
        Assert.True(Equal(upper, End(set)));
    }

    [Fact]
    public void WalkingPastEitherEndIsRefusedAndStays()
    {
        UIntSet* set = NewSetOfFour();
        UIntSet.iterator it = LowerBound(set, 30);
        // A single step from 30 reaches end. A further step is refused with EINVAL and stays at
        // end.
        Module1.IteratorIncrement(&it);
        Assert.True(Equal(it, End(set)));
        close(-1);
        Module1.IteratorIncrement(&it);
        Assert.Equal(EINVAL, Marshal.GetLastWin32Error());
        Assert.True(Equal(it, End(set)));

        it = LowerBound(set, 10);
        close(-1);
        // Stepping back from the first key, 10, is likewise refused with EINVAL, and the iterator
        // stays on 10.
        Module1.IteratorDecrement(&it);
        Assert.Equal(EINVAL, Marshal.GetLastWin32Error());
        Assert.Equal(10u, Key(it));
    }

    [Fact]
    public void IteratorsOfDifferentSetsReachTheInvalidParameterHandlerAndStillAnswer()
    {
        UIntSet* set = NewSetOfFour(), other = NewSetOfFour();
        close(-1);
        // Comparing iterators of the same set leaves EBADF untouched. Comparing across two sets
        // reports EINVAL and still answers false.
        Assert.True(Equal(LowerBound(set, 10), LowerBound(set, 10)));
        Assert.Equal(EBADF, Marshal.GetLastWin32Error());
        Assert.False(Equal(LowerBound(set, 10), LowerBound(other, 10)));
        Assert.Equal(EINVAL, Marshal.GetLastWin32Error());
    }
}
