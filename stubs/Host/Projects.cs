// Stand-in for what the host and other ElreVia plug-ins hand the frame so that it has views and editors to manage:
// the project manager and the object manager with projects that hold objects (meta object stubs, project structure,
// full names, rename) and are write-protected while their file is read-only, an application object kind, one plain
// view factory (a text view) and one plain editor view factory (a text editor of a TextObject, with a declaration and
// an implementation pane). Nothing is open unless a caller opens it:
//	Project project = engine.Projects.OpenProject(path);
//	MetaObjectStub pou = project.AddObject("POU", new TextObject("decl", "impl"), parentGuid);
//	engine.Projects.PrimaryProject = project;
//	frame.OpenEditorView(pou, TextEditorViewFactory.FactoryGuid, null); frame.OpenView(TextViewFactory.FactoryGuid, null);
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Host
{
	/// <summary>The open projects and the primary one; none is open unless a caller opens one.</summary>
	public class ProjectManager : IProjectManager
	{
		readonly List<Project> _projects = new List<Project>();
		IProject _primaryProject;
		int _nNextHandle;

		public ProjectManager() { ObjectManager = new ObjectManager(this); }

		/// <summary>The object manager over these projects (the engine makes it the shared IObjectManager8).</summary>
		public ObjectManager ObjectManager { get; }

		/// <summary>Opens an empty project with the next handle (0, 1, ...); it becomes primary only when set as PrimaryProject.</summary>
		public Project OpenProject(string stPath)
		{
			Project project = new Project(this, _nNextHandle++, stPath);
			_projects.Add(project);
			return project;
		}

		public IProject PrimaryProject
		{
			get { return _primaryProject; }
			set
			{
				IProject oldProject = _primaryProject;
				_primaryProject = value;
				if (oldProject != value)
					PrimaryProjectSwitched?.Invoke(oldProject, value);
			}
		}

		public event PrimaryProjectSwitchedEventHandler PrimaryProjectSwitched;

		internal Project Find(int nProjectHandle) { return _projects.FirstOrDefault(p => p.Handle == nProjectHandle); }

		internal Project Get(int nProjectHandle) { return Find(nProjectHandle) ?? throw new InvalidProjectHandleException("No project with the handle " + nProjectHandle + " is open."); }

		internal void Remove(Project project)
		{
			ObjectManager.RaiseProjectClosing(project.Handle);
			_projects.Remove(project);
			if (PrimaryProject == project)
				PrimaryProject = null;
		}
	}

	/// <summary>
	/// A project: its objects in a tree, a dirty flag, the active application and the navigator selection. It is
	/// write-protected while its file has the read-only attribute (read from the attributes, not by trying to write:
	/// root may write a read-only file).
	/// </summary>
	public class Project : IProject6
	{
		readonly ProjectManager _manager;
		readonly List<MetaObjectStub> _objects = new List<MetaObjectStub>();
		bool _bDirty;

		internal Project(ProjectManager manager, int nHandle, string stPath)
		{
			_manager = manager;
			Handle = nHandle;
			Path = stPath;
		}

		public int Handle { get; }
		public string Path { get; }
		public Guid ActiveApplication { get; set; }
		public ISVNode[] SelectedSVNodes { get; set; } = new ISVNode[0];

		/// <summary>Set when an object is stored or renamed.</summary>
		public bool Dirty
		{
			get { return _bDirty; }
			set
			{
				if (_bDirty == value)
					return;
				_bDirty = value;
				DirtyChanged?.Invoke(this);
			}
		}

		public IEnumerable<MetaObjectStub> Objects => _objects;

		/// <summary>
		/// Adds an object below the parent (Guid.Empty: at the top); the object's class is its object type. Its GUID is
		/// new unless one is given (a project opened again has the objects it had).
		/// </summary>
		public MetaObjectStub AddObject(string stName, IObject obj, Guid parentGuid = default(Guid), Guid objectGuid = default(Guid))
		{
			if (parentGuid != Guid.Empty)
				Get(parentGuid);
			MetaObjectStub mos = new MetaObjectStub(this, objectGuid == Guid.Empty ? Guid.NewGuid() : objectGuid, parentGuid, stName, obj);
			_objects.Add(mos);
			return mos;
		}

		/// <summary>Closes the project: ProjectClosing is raised and it stops being the primary project.</summary>
		public void Close() { _manager.Remove(this); }

		public bool HasAttribute(ProjectAttributes attribute) { return attribute == ProjectAttributes.ReadOnly && GetWriteProtectionMode() != ProjectWriteProtectionMode.None; }

		public ProjectWriteProtectionMode GetWriteProtectionMode()
		{
			return File.Exists(Path) && (File.GetAttributes(Path) & FileAttributes.ReadOnly) != 0 ? ProjectWriteProtectionMode.ReadOnlyAttributeActive : ProjectWriteProtectionMode.None;
		}

		public bool IsConcurrentlyUsed(out string stUser, out string stComputer, out int nPID)
		{
			stUser = stComputer = null;
			nPID = 0;
			return false;
		}

		/// <summary>Clears the file's read-only attribute when asked to; a missing file throws.</summary>
		public void MakeWriteable(ProjectWriteProtectionMode mode)
		{
			if ((mode & ProjectWriteProtectionMode.ReadOnlyAttributeActive) == 0)
				return;
			File.SetAttributes(Path, File.GetAttributes(Path) & ~FileAttributes.ReadOnly);
			WriteProtectionModeChanged?.Invoke(this);
		}

		public event ProjectChangedEventHandler DirtyChanged;
		public event ProjectChangedEventHandler PathChanged;
		public event ProjectChangedEventHandler WriteProtectionModeChanged;

		internal MetaObjectStub Find(Guid objectGuid) { return _objects.FirstOrDefault(o => o.ObjectGuid == objectGuid); }

		internal MetaObjectStub Get(Guid objectGuid) { return Find(objectGuid) ?? throw new InvalidObjectGuidException("The object " + objectGuid.ToString("B") + " does not exist."); }

		internal MetaObjectStub[] Children(Guid parentGuid) { return _objects.Where(o => o.ParentObjectGuid == parentGuid).ToArray(); }
	}

	/// <summary>An object of a project: its stub, its node in the project structure and in the navigator.</summary>
	public class MetaObjectStub : IMetaObjectStub4, IPSNode, ISVNode
	{
		readonly Project _project;

		internal MetaObjectStub(Project project, Guid objectGuid, Guid parentGuid, string stName, IObject obj)
		{
			_project = project;
			ObjectGuid = objectGuid;
			ParentObjectGuid = parentGuid;
			Name = stName;
			Object = obj;
		}

		public int ProjectHandle => _project.Handle;
		public Guid ObjectGuid { get; }
		public Guid ParentObjectGuid { get; }
		public string Name { get; internal set; }
		public Type ObjectType => Object.GetType();
		public Type[] EmbeddedObjectTypes => null;
		public bool DeserializedIncompletely { get; set; }
		internal IObject Object { get; set; }

		public IPSNode ParentNode => ParentObjectGuid == Guid.Empty ? null : _project.Get(ParentObjectGuid);
		public IPSNode[] GetNodes() { return _project.Children(ObjectGuid); }
		public string GetName(bool bWithExtension) { return Name; }
	}

	public class MetaObject : IMetaObject
	{
		internal MetaObject(MetaObjectStub mos, IObject obj, bool bToModify) { Stub = mos; Object = obj; IsToModify = bToModify; }

		internal MetaObjectStub Stub { get; }
		public IObject Object { get; }
		public bool IsToModify { get; }
	}

	/// <summary>The object kind of an application; a project's ActiveApplication is one of them.</summary>
	public class AppObject : IApplicationObject, IObject
	{
		public bool CanRename => true;
	}

	/// <summary>The object kind of the text editor: a declaration and an implementation text.</summary>
	public class TextObject : IObject, ICloneable
	{
		public TextObject() : this(string.Empty, string.Empty) { }
		public TextObject(string stDeclaration, string stImplementation) { Declaration = stDeclaration; Implementation = stImplementation; }

		public string Declaration { get; set; }
		public string Implementation { get; set; }
		public bool CanRename => true;
		public object Clone() { return MemberwiseClone(); }
	}

	public class ProjectStructure : IProjectStructure
	{
		readonly Project _project;

		internal ProjectStructure(Project project) { _project = project; }

		public IPSNode FindNode(Guid objectGuid, bool bRecursive)
		{
			MetaObjectStub mos = _project.Find(objectGuid);
			return mos != null && (bRecursive || mos.ParentObjectGuid == Guid.Empty) ? mos : null;
		}

		public IPSNode[] GetNodes() { return _project.Children(Guid.Empty); }
	}

	/// <summary>
	/// The objects of the open projects. Reading gives the stored object, modifying a copy that SetObject stores;
	/// unknown handles and object GUIDs throw InvalidProjectHandleException and InvalidObjectGuidException.
	/// </summary>
	[TypeGuid("{5C1B2E7A-3D4F-4A86-9E21-7B0C8D9F1A03}")]
	public class ObjectManager : IObjectManager8
	{
		readonly ProjectManager _projects;

		internal ObjectManager(ProjectManager projects) { _projects = projects; }

		public IObjectFactoryManager ObjectFactoryManager { get; } = new ObjectFactoryManager();
		public bool ExistsProject(int nProjectHandle) { return _projects.Find(nProjectHandle) != null; }
		public bool ExistsObject(int nProjectHandle, Guid objectGuid) { return _projects.Find(nProjectHandle)?.Find(objectGuid) != null; }
		public Guid[] GetAllObjects(int nProjectHandle) { return _projects.Get(nProjectHandle).Objects.Select(o => o.ObjectGuid).ToArray(); }

		/// <summary>The objects below the object reached through the names of the path, from the top.</summary>
		public Guid[] GetAllObjects(int nProjectHandle, string[] path)
		{
			Project project = _projects.Get(nProjectHandle);
			Guid parentGuid = Guid.Empty;
			foreach (string stName in path)
			{
				MetaObjectStub mos = project.Children(parentGuid).FirstOrDefault(o => o.Name == stName);
				if (mos == null)
					return new Guid[0];
				parentGuid = mos.ObjectGuid;
			}
			List<Guid> result = new List<Guid>();
			Stack<Guid> pending = new Stack<Guid>(new[] { parentGuid });
			while (pending.Count > 0)
			{
				foreach (MetaObjectStub child in project.Children(pending.Pop()))
				{
					result.Add(child.ObjectGuid);
					pending.Push(child.ObjectGuid);
				}
			}
			return result.ToArray();
		}

		public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid) { return _projects.Get(nProjectHandle).Get(objectGuid); }

		public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid)
		{
			MetaObjectStub mos = _projects.Get(nProjectHandle).Get(objectGuid);
			return new MetaObject(mos, mos.Object, false);
		}

		public IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid)
		{
			MetaObjectStub mos = _projects.Get(nProjectHandle).Get(objectGuid);
			return new MetaObject(mos, mos.Object is ICloneable cloneable ? (IObject)cloneable.Clone() : mos.Object, true);
		}

		/// <summary>Stores a modified object (from GetObjectToModify) in its project, which becomes dirty.</summary>
		public void SetObject(IMetaObject metaObject, bool bCommit, IEditor editor)
		{
			MetaObject meta = (MetaObject)metaObject;
			if (!meta.IsToModify)
				throw new ArgumentException("The object was not obtained for modification.", "metaObject");
			Project project = _projects.Get(meta.Stub.ProjectHandle);
			project.Get(meta.Stub.ObjectGuid).Object = meta.Object;
			project.Dirty = true;
		}

		/// <summary>Refuses an empty name and a name that another object below the same parent has.</summary>
		public void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName)
		{
			Project project = _projects.Get(nProjectHandle);
			MetaObjectStub mos = project.Get(objectGuid);
			if (string.IsNullOrWhiteSpace(stNewName))
				throw new ArgumentException("The name must not be empty.");
			if (project.Children(mos.ParentObjectGuid).Any(o => o != mos && string.Equals(o.Name, stNewName, StringComparison.OrdinalIgnoreCase)))
				throw new ArgumentException("An object named '" + stNewName + "' already exists here.");
			mos.Name = stNewName;
			project.Dirty = true;
			ObjectRenamed?.Invoke(this, new ObjectRenamedEventArgs(nProjectHandle, objectGuid));
		}

		/// <summary>The names from the top object down to this one, joined by dots.</summary>
		public string GetFullName(int nProjectHandle, Guid objectGuid)
		{
			Project project = _projects.Get(nProjectHandle);
			List<string> names = new List<string>();
			for (MetaObjectStub mos = project.Get(objectGuid); mos != null; mos = mos.ParentObjectGuid == Guid.Empty ? null : project.Get(mos.ParentObjectGuid))
				names.Insert(0, mos.Name);
			return string.Join(".", names);
		}

		public IProjectStructure GetProjectStructure(int nProjectHandle) { return new ProjectStructure(_projects.Get(nProjectHandle)); }

		public event ProjectClosingEventHandler ProjectClosing;
		public event ObjectRenamedEventHandler ObjectRenamed;

		internal void RaiseProjectClosing(int nProjectHandle) { ProjectClosing?.Invoke(this, new ProjectClosingEventArgs(nProjectHandle)); }
	}

	/// <summary>One object factory: the one of TextObject (and its subclasses).</summary>
	public class ObjectFactoryManager : IObjectFactoryManager
	{
		static readonly IObjectFactory s_textObjectFactory = new TextObjectFactory();

		public IObjectFactory[] GetFactories(Type objectType)
		{
			return typeof(TextObject).IsAssignableFrom(objectType) ? new[] { s_textObjectFactory } : new IObjectFactory[0];
		}

		class TextObjectFactory : IObjectFactory
		{
			public string Name => "Text object";
			public Icon SmallIcon => SystemIcons.Application;
			public Icon LargeIcon => SystemIcons.Application;
		}
	}

	/// <summary>A tool view with a text box, docked at the bottom by default.</summary>
	[TypeGuid(Id)]
	public class TextViewFactory : IViewFactory
	{
		public const string Id = "{5C1B2E7A-3D4F-4A86-9E21-7B0C8D9F1A10}";
		public static Guid FactoryGuid { get; } = new Guid(Id);

		public string Name => "Text";
		public string Description => "A text view";
		public Icon SmallIcon => SystemIcons.Information;
		public Icon LargeIcon => SystemIcons.Information;
		public IView Create() { return new TextView(); }
	}

	public class TextView : IView
	{
		readonly TextBox _textBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Size = new Size(300, 150) };

		public string Caption => "Text";
		public string Description => "Text";
		public Control Control => _textBox;
		public Control[] Panes => new Control[] { _textBox };
		public Icon SmallIcon => SystemIcons.Information;
		public Icon LargeIcon => SystemIcons.Information;
		public DockingPosition DefaultDockingPosition => DockingPosition.BottomDocked;
		public DockingPosition PossibleDockingPositions => DockingPosition.LeftDocked | DockingPosition.RightDocked | DockingPosition.TopDocked | DockingPosition.BottomDocked | DockingPosition.Floating;
	}

	/// <summary>The editor of TextObjects (and their subclasses).</summary>
	[TypeGuid(Id)]
	public class TextEditorViewFactory : IModelessEditorViewFactory
	{
		public const string Id = "{5C1B2E7A-3D4F-4A86-9E21-7B0C8D9F1A11}";
		public static Guid FactoryGuid { get; } = new Guid(Id);

		public string Name => "Text editor";
		public Icon SmallIcon => SystemIcons.Application;
		public Icon LargeIcon => SystemIcons.Application;
		public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes) { return typeof(TextObject).IsAssignableFrom(objectType); }
		public IEditorView Create() { return new TextEditorView(); }
	}

	/// <summary>
	/// Edits a TextObject: the declaration in the upper pane, the implementation in the lower one (whose caret is the
	/// selection). Save stores the texts through the object manager when they changed.
	/// </summary>
	public class TextEditorView : IEditorView, IEditor, IViewHasMovableSplitter
	{
		readonly SplitContainer _split = new SplitContainer { Orientation = Orientation.Horizontal, Size = new Size(400, 300) };
		readonly TextBox _declaration = new TextBox { Multiline = true, Dock = DockStyle.Fill };
		readonly TextBox _implementation = new TextBox { Multiline = true, Dock = DockStyle.Fill };
		MetaObjectStub _mos;

		public TextEditorView()
		{
			_split.Panel1.Controls.Add(_declaration);
			_split.Panel2.Controls.Add(_implementation);
		}

		public string Caption => _mos?.Name;
		public string Description => _mos == null || !Objects.ExistsObject(_mos.ProjectHandle, _mos.ObjectGuid) ? Caption : Objects.GetFullName(_mos.ProjectHandle, _mos.ObjectGuid);
		public Control Control => _split;
		public Control[] Panes => new Control[] { _declaration, _implementation };
		public Icon SmallIcon => SystemIcons.Application;
		public Icon LargeIcon => SystemIcons.Application;
		public DockingPosition DefaultDockingPosition => DockingPosition.Document;
		public DockingPosition PossibleDockingPositions => DockingPosition.Document | DockingPosition.Floating;
		public IEditor Editor => this;

		/// <summary>Left hides the declaration pane, Right the implementation pane; Center and the other positions show both.</summary>
		public MovableSplitterPosition MovableSplitterPosition
		{
			get { return _split.Panel1Collapsed ? MovableSplitterPosition.Left : _split.Panel2Collapsed ? MovableSplitterPosition.Right : MovableSplitterPosition.Center; }
			set
			{
				_split.Panel1Collapsed = value == MovableSplitterPosition.Left;
				_split.Panel2Collapsed = value == MovableSplitterPosition.Right;
			}
		}

		public void GetSelection(out long nPosition, out int nLength)
		{
			nPosition = _implementation.SelectionStart;
			nLength = _implementation.SelectionLength;
		}

		public void Select(long nPosition, int nLength)
		{
			_implementation.Focus();
			_implementation.Select((int)nPosition, nLength);
		}

		public int ProjectHandle { get; private set; } = -1;
		public Guid ObjectGuid { get; private set; }
		public IMetaObject GetObjectToRead() { return Objects.GetObjectToRead(ProjectHandle, ObjectGuid); }
		public IMetaObject GetObjectToModify() { return Objects.GetObjectToModify(ProjectHandle, ObjectGuid); }

		public void SetObject(int nProjectHandle, Guid objectGuid)
		{
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
			_mos = (MetaObjectStub)Objects.GetMetaObjectStub(nProjectHandle, objectGuid);
		}

		public void Reload()
		{
			TextObject obj = (TextObject)GetObjectToRead().Object;
			_declaration.Text = obj.Declaration;
			_implementation.Text = obj.Implementation;
		}

		public void Save(bool bCommit)
		{
			TextObject obj = (TextObject)GetObjectToRead().Object;
			if (obj.Declaration == _declaration.Text && obj.Implementation == _implementation.Text)
				return;
			IMetaObject meta = GetObjectToModify();
			((TextObject)meta.Object).Declaration = _declaration.Text;
			((TextObject)meta.Object).Implementation = _implementation.Text;
			Objects.SetObject(meta, bCommit, this);
		}

		/// <summary>Editors of the same kind for the same object are equal: the frame brings the open one to the front.</summary>
		public override bool Equals(object obj) { return obj is TextEditorView other && other.GetType() == GetType() && other.ProjectHandle == ProjectHandle && other.ObjectGuid == ObjectGuid; }
		public override int GetHashCode() { return ObjectGuid.GetHashCode(); }

		static ObjectManager Objects => Engine.Current.Projects.ObjectManager;
	}
}
