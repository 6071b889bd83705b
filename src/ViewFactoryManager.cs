/*
 * Looks up view and editor-view factories by the GUID from each factory's TypeGuid attribute,
 * using dictionaries built on first use from APEnvironment. Editor factories are chosen for an
 * object type plus optional embedded types by asking each factory whether it accepts them, after
 * which every customized selector may edit the candidate list. A default editor factory per type
 * key is kept in a dictionary loaded from OptionsHelper XML on first use; each change raises
 * DefaultEditorViewFactoryChanged and writes the whole dictionary back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
    [TypeGuid("{B744C7B9-86E1-47e3-AC32-44B756DE8A2B}")]
    public class ViewFactoryManager : IViewFactoryManager
    {
        public Guid[] ViewFactories
        {
            get { return _viewFactoryByGuid.Value.Keys.ToArray(); }
        }

        public IViewFactory GetViewFactory(Guid factoryGuid)
        {
            IViewFactory factory;
            // An unknown GUID leaves factory null, so callers must handle a null result.
            _viewFactoryByGuid.Value.TryGetValue(factoryGuid, out factory);
            return factory;
        }

        public Guid[] EditorViewFactories
        {
            get { return _editorViewFactoryByGuid.Value.Keys.ToArray(); }
        }

        public IEditorViewFactory GetEditorViewFactory(Guid factoryGuid)
        {
            IEditorViewFactory factory;
            _editorViewFactoryByGuid.Value.TryGetValue(factoryGuid, out factory);
            return factory;
        }	

        public Guid[] GetEditorViewFactories(Type objectType, Type[] embeddedObjectTypes)
        {
            // Selectors run in enumeration order and edit the same list in place, so each sees
            // earlier selectors' changes and can add, drop or reorder entries.
            List<Guid> factories = _editorViewFactoryByGuid.Value.Where(kvp => kvp.Value.AcceptsObjectType(objectType, embeddedObjectTypes)).Select(kvp => kvp.Key).ToList();
            foreach (ICustomizedEditorViewFactorySelector selector in APEnvironment.CustomizedEditorViewFactorySelectors)
            {
                selector.EditEditorViewFactoryList(factories, objectType, embeddedObjectTypes);
            }
            return factories.ToArray();
        }

        public Guid GetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes)
        {
            string key = MakeTypeString(objectType, embeddedObjectTypes);
            Guid factoryGuid;
            // With no stored default the method returns Guid.Empty without consulting any
            // selector.
            if (_defaultEditorViewFactoryGuids.Value.TryGetValue(key, out factoryGuid))
            {
                List<Guid> factories = new List<Guid>();
                IEditorViewFactory factory = GetEditorViewFactory(factoryGuid);
                // A stored GUID counts only if that factory is still registered and still accepts
                // the types; selectors may then change the one-item list, and its first entry, or
                // Guid.Empty when it is empty, is returned.
                if (factory != null && factory.AcceptsObjectType(objectType, embeddedObjectTypes))
                {
                    factories.Add(factoryGuid);
                }
                foreach (ICustomizedEditorViewFactorySelector selector in APEnvironment.CustomizedEditorViewFactorySelectors)
                {
                    selector.EditEditorViewFactoryList(factories, objectType, embeddedObjectTypes);
                }
                return factories.FirstOrDefault();
            }
            return Guid.Empty;
        }

        public void SetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes, Guid factoryGuid)
        {
            string key = MakeTypeString(objectType, embeddedObjectTypes);
            SetDefaultEditorViewFactory(key, factoryGuid);
        }

        private void SetDefaultEditorViewFactory(string key, Guid factoryGuid)
        {
            // Passing Guid.Empty clears the default for the key instead of storing an empty GUID.
            if (factoryGuid != Guid.Empty)
            {
                _defaultEditorViewFactoryGuids.Value[key] = factoryGuid;
            }
            else
            {
                _defaultEditorViewFactoryGuids.Value.Remove(key);
            }
            // Listeners are notified before the options are written, and every change rewrites the
            // full set.
            OnDefaultEditorViewFactoryChanged(EventArgs.Empty);
            SaveDefaultEditorViewFactories();
        }

        private static Dictionary<string, Guid> LoadDefaultEditorViewFactories()
        {
            Dictionary<string, Guid> result = new Dictionary<string, Guid>();
            // Any failure while reading the options, such as a document with no root element,
            // yields an empty map rather than an exception.
            try
            {
                XmlDocument doc = OptionsHelper.DefaultEditorViewFactories;
                if (doc != null)
                {
                    // Only direct child elements named DefaultEditorViewFactory, in any letter
                    // case, are read.
                    foreach (XmlElement refData in doc.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => string.Equals(e.Name, DEFAULT_EDITOR_VIEW_FACTORY, StringComparison.OrdinalIgnoreCase)))
                    {
                        try
                        {
                            string key = refData.GetAttribute(OBJECT_TYPE);
                            // A Factory attribute that is not a GUID throws here and the inner
                            // catch skips just that entry; a repeated key keeps its last value,
                            // and blank keys are dropped.
                            Guid factoryGuid = new Guid(refData.GetAttribute(FACTORY));
                            if (!string.IsNullOrWhiteSpace(key))
                            {
                                result[key] = factoryGuid;
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
            return result;
        }

        private void SaveDefaultEditorViewFactories()
        {
            // A fresh document is built each time, so entries removed from the dictionary also
            // disappear from the options.
            XmlDocument doc = new XmlDocument();
            XmlElement list = doc.CreateElement(DEFAULT_EDITOR_VIEW_FACTORIES);
            doc.AppendChild(list);
            foreach (var defaultEditorViewFactoryGuid in _defaultEditorViewFactoryGuids.Value)
            {
                XmlElement refData = doc.CreateElement(DEFAULT_EDITOR_VIEW_FACTORY);
                list.AppendChild(refData);
                refData.SetAttribute(OBJECT_TYPE, defaultEditorViewFactoryGuid.Key);
                // XmlConvert writes the GUID in a form that the Guid constructor in
                // LoadDefaultEditorViewFactories reads back.
                refData.SetAttribute(FACTORY, XmlConvert.ToString(defaultEditorViewFactoryGuid.Value));
            }
            OptionsHelper.DefaultEditorViewFactories = doc;
        }

        private static string MakeTypeString(Type objectType, Type[] embeddedObjectTypes)
        {
            // Builds the dictionary key: System.String with embedded types A.B and C.D gives
            // "System.String/A.B,C.D"; with no embedded types it is just the full name, and a null
            // object type leaves only the embedded part.
            StringBuilder sb = new StringBuilder();
            if (objectType != null)
            {
                sb.Append(objectType.FullName);
            }
            if (embeddedObjectTypes != null)
            {
                for (int i = 0; i < embeddedObjectTypes.Length; i++)
                {
                    if (i == 0)
                    {
                        sb.Append('/');
                    }
                    else
                    {
                        sb.Append(',');
                    }
                    sb.Append(embeddedObjectTypes[i].FullName);
                }
            }
            return sb.ToString();
        }

        internal event EventHandler DefaultEditorViewFactoryChanged;

        protected virtual void OnDefaultEditorViewFactoryChanged(EventArgs e)
        {
            // Skips the call when no handler is attached.
            if (DefaultEditorViewFactoryChanged != null)
            {
                DefaultEditorViewFactoryChanged(this, e);
            }
        }
        const string DEFAULT_EDITOR_VIEW_FACTORIES = "DefaultEditorViewFactories";
        const string DEFAULT_EDITOR_VIEW_FACTORY = "DefaultEditorViewFactory";
        const string OBJECT_TYPE = "ObjectType";
        const string FACTORY = "Factory";

        /// <summary>
        /// Built on first access; two factories with the same type GUID make ToDictionary throw at
        /// that point.
        /// </summary>
        private readonly Lazy<Dictionary<Guid, IViewFactory>> _viewFactoryByGuid = new Lazy<Dictionary<Guid, IViewFactory>>(
            () =>  APEnvironment.ViewFactories.ToDictionary(f => TypeGuidAttribute.FromObject(f).Guid)
        );

        private readonly Lazy<Dictionary<Guid, IEditorViewFactory>> _editorViewFactoryByGuid = new Lazy<Dictionary<Guid, IEditorViewFactory>>(
            () =>  APEnvironment.EditorViewFactories.ToDictionary(f => TypeGuidAttribute.FromObject(f).Guid)
        );

        /// <summary>
        /// Defaults are read from the options once, on first use; after that, changes go to this
        /// dictionary and are saved on each set.
        /// </summary>
        private readonly Lazy<Dictionary<string,Guid>> _defaultEditorViewFactoryGuids = new Lazy<Dictionary<string,Guid>>(
            () => LoadDefaultEditorViewFactories()
        );

    }	
	
}
