using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
  /// <summary>
  /// Use this class for a waiting cursor (hourglass).
  /// Usage:
  /// <code>
  /// using( new WaitCursor( this ) )
  /// {
  ///   ... // work
  /// }
  /// // cursor is automatically resetted to old cursor
  /// </code>
  /// </summary>
  internal class WaitCursor : IDisposable
  {
    /// <summary>
    /// Captured at construction so Dispose can put back whatever cursor was showing, not just the
    /// default one.
    /// </summary>
    readonly Cursor _oldCursor;
    readonly Control _control;
    readonly IWinFormWrapper _form;

    /// <summary>
    /// A null control is accepted; the instance then does nothing on Dispose, so callers may wrap
    /// code without a null check.
    /// </summary>
    public WaitCursor( Control control )
    {
      if( control != null )
      {
        _oldCursor = control.Cursor;
        _control = control;
        _control.Cursor = Cursors.WaitCursor;
      }
    }

    public WaitCursor( IWinFormWrapper form )
    {
      if( form != null )
      {
        _oldCursor = form.Cursor;
        _form = form;
        _form.Cursor = Cursors.WaitCursor;
      }
    }

    /// <summary>
    /// Only the target given at construction is restored; falls back to the default cursor if the
    /// captured cursor was null.
    /// </summary>
    public void Dispose()
    {
      if( _control != null )
        _control.Cursor = _oldCursor ?? Cursors.Default;

      if( _form != null )
        _form.Cursor = _oldCursor ?? Cursors.Default;
    }
  }

  /// <summary>
  /// This ContextMenuStrip allows to append <see cref="CommandManager"/> commands to its current items (<see cref="AdditionalCommandGuids"/>)
  /// </summary>
  internal class InternalContextMenuStrip : ContextMenuStrip
  {
    Guid[] _additionalCommandGuids;

    /// <summary>
    /// This command or collection of commands based on <see cref="System.ICommandManager.Commands"/> is appended to the current CommandManager's commands.
    /// With this concept we avoid that a command is used multiple times or we can merge commands together.
    /// </summary>
    /// <value>The additional command GUIDs.</value>
    public Guid[] AdditionalCommandGuids
    {
      get { return _additionalCommandGuids; }
      // Null is stored as an empty array so readers can enumerate the result without a null check.
      set { _additionalCommandGuids = value ?? new Guid[0]; }
    }

    /// <summary>
    /// Tells that the context menu is shown within a <see cref="SandDockControl"/>.
    /// Commands in the additional command GUIDs are excluded.
    /// </summary>
    /// <value><c>true</c> if [within sand dock control]; otherwise, <c>false</c>.</value>
    public bool WithinSandDockControl { get; set; }
  }

  /// <summary>
  /// Collects all data about view customization for windows and context menus.
  /// </summary>
  [TypeGuid("{DD934ABF-D8FC-4f07-A7E8-4357F86A8865}")]
  [StorageVersion("3.3.0.0")]
  public class Customization : GenericObject2
  {
    #region MenuStructure

    /// <summary>
    /// Returns this instance's <see cref="T:ElreVia.MenuStructure"/> object.
    /// </summary>
    public MenuStructure MenuStructure { get { return _menuStructure; } }

    /// <summary>
    /// Replaces the current menu structure with the one read from the stream; the old instance is
    /// dropped, not merged.
    /// </summary>
    public void LoadMenuStructure(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      IArchiveReader reader = APEnvironment.CreateXmlArchiveReader();
      System.Diagnostics.Debug.Assert(reader != null);
      reader.Initialize(stream);
      // The cast throws if the archive's root object is not a MenuStructure, leaving the previous
      // structure in place.
      _menuStructure = (MenuStructure)reader.Load();
      // Ampersands are stripped after loading so names from stored layouts compare equal to names
      // without access-key markers.
      _menuStructure.Accept(RemoveAmpersandVisitor.Singleton);
    }

    /// <summary>
    /// Writes Unicode XML; canonical output is requested only when the writer supports it, so saves
    /// of an unchanged layout stay comparable.
    /// </summary>
    public void SaveMenuStructure(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter();
      System.Diagnostics.Debug.Assert(writer != null);
      {
        IArchiveWriter3 writer3 = writer as IArchiveWriter3;
        if (writer3 != null && writer3.SupportsCanonicalRepresentation)
          writer3.WriteCanonicalRepresentation = true;
      }
      writer.Initialize(stream, Encoding.Unicode);
      writer.Save(_menuStructure);
    }
    #endregion

    #region Keyboard

    /// <summary>
    /// Returns this instance's <see cref="ElreVia.Keyboard"/> object.
    /// </summary>
    public Keyboard Keyboard { get { return _keyboard; } }

    /// <summary>
    /// Replaces the current keyboard layout; a wrong root type throws on the cast and keeps the old
    /// one.
    /// </summary>
    public void LoadKeyboard(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      IArchiveReader reader = APEnvironment.CreateXmlArchiveReader();
      System.Diagnostics.Debug.Assert(reader != null);
      reader.Initialize(stream);
      _keyboard = (Keyboard)reader.Load();
    }

    /// <summary>
    /// Same write sequence as SaveMenuStructure: canonical mode must be set before Initialize, so
    /// the two steps must not be swapped.
    /// </summary>
    public void SaveKeyboard(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter();
      System.Diagnostics.Debug.Assert(writer != null);

      {
        IArchiveWriter3 writer3 = writer as IArchiveWriter3;
        if (writer3 != null && writer3.SupportsCanonicalRepresentation)
          writer3.WriteCanonicalRepresentation = true;
      }
      writer.Initialize(stream, Encoding.Unicode);
      writer.Save(_keyboard);
    }
    #endregion

    #region ToolbarStructure

    /// <summary>
    /// Returns this instance's <see cref="ElreVia.ToolbarStructure"/> object.
    /// </summary>
    public ToolbarStructure ToolbarStructure { get { return _toolbarStructure; } }

    /// <summary>
    /// Replaces the current toolbar layout; a wrong root type throws on the cast and keeps the old
    /// one.
    /// </summary>
    public void LoadToolbarStructure(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      IArchiveReader reader = APEnvironment.CreateXmlArchiveReader();
      System.Diagnostics.Debug.Assert(reader != null);
      reader.Initialize(stream);
      _toolbarStructure = (ToolbarStructure)reader.Load();
    }

    /// <summary>
    /// Same write sequence as SaveMenuStructure: canonical mode must be set before Initialize.
    /// </summary>
    public void SaveToolbarStructure(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter();
      System.Diagnostics.Debug.Assert(writer != null);
      {
        IArchiveWriter3 writer3 = writer as IArchiveWriter3;
        if (writer3 != null && writer3.SupportsCanonicalRepresentation)
          writer3.WriteCanonicalRepresentation = true;
      }
      writer.Initialize(stream, Encoding.Unicode);
      writer.Save(_toolbarStructure);
    }
    #endregion

    #region Member Variables

    /// <summary>
    /// The three layouts start as empty objects, so the getters never return null before anything
    /// is loaded.
    /// </summary>
    [DefaultSerialization("MenuStructure")]
    [StorageVersion("3.3.0.0")]
    MenuStructure _menuStructure = new MenuStructure();
    [DefaultSerialization("Keyboard")]
    [StorageVersion("3.3.0.0")]
    Keyboard _keyboard = new Keyboard();
    [DefaultSerialization("ToolbarStructure")]
    [StorageVersion("3.3.0.0")]
    ToolbarStructure _toolbarStructure = new ToolbarStructure();
    #endregion
  }
}
