//
// TransformCreationMode.cs
//

using System;
using System.Windows;
using System.Windows.Media;

namespace HackerNewsReader {
  /// <summary>
  /// Flags, so members can be combined with bitwise OR.
  /// </summary>
  [Flags]
  public enum TransformCreationMode {
      /// <summary>
      /// No transform creation
      /// </summary>
      None = 0,
      /// <summary>
      /// If target don't have any transforms - use single transform; else if don't have TransformGroup - combine exists transform into new group; else - just add transform to target's group
      /// </summary>
      Create=1,
      /// <summary>
      /// No transform at all - create new single transform; if exist one transform or transform group - add new transform to it. Were other types of transforms (not transform group) - ignore its matrix.
      /// </summary>
      AddToGroup = 2,
      /// <summary>
      /// If target don't have any transforms - use single transform; if exist transform group - just add transform; else - combine all exist transforms into new transform group
      /// </summary>
      CombineIntoGroup=4,
      /// <summary>
      /// Combined with the other flags rather than used alone.
      /// </summary>
      IgnoreIdentityMatrix = 8,
      /// <summary>
      /// IgnoreIdentityMatrix | AddToGroup | Create, value 11; Default has the same value.
      /// </summary>
      CreateOrAddAndIgnoreMatrix = IgnoreIdentityMatrix | AddToGroup | Create,
      Default = CreateOrAddAndIgnoreMatrix,
    }
}
