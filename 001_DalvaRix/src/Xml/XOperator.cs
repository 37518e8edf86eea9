/*
 * Wraps one XDocument loaded from a file and offers helpers to read, update, delete and insert
 * elements chosen by element name. A lookup can be narrowed by an ancestor element name and by the
 * value of one attribute. Load or the path constructor must run before any other member, because
 * every query reads doc directly. Every edit changes only the in-memory tree: Save writes it back
 * to the same path, and ReLoad discards unsaved edits by reading that file again. Dispose only
 * drops the path and document references and sets the disposed flag, and only Dispose itself reads
 * that flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DalvaRix.Xml
{
    public class XOperator : IDisposable
    {
        /// <summary>
        /// Tree that every query and edit works on. It is null until Load or the path constructor
        /// runs, and again after an explicit Dispose.
        /// </summary>
        private XDocument doc;
        /// <summary>
        /// File that Load read and that Save overwrites; ReLoad reads it again.
        /// </summary>
        private string path = string.Empty;
        /// <summary>
        /// Set by Dispose(bool) so that later Dispose calls change nothing. The field is public and
        /// writable.
        /// </summary>
        public bool disposed = false;

        /// <summary>
        /// Leaves doc null, so Load must be called before any query or edit.
        /// </summary>
        public XOperator()
        {
        }
        /// <summary>
        /// Runs only when Dispose was never called. It passes false, so only the flag is set and
        /// the fields are left alone.
        /// </summary>
        ~XOperator()
        {
            this.Dispose(false);
        }
        public XOperator(string xmlPath)
        {
            path = xmlPath;
            // XDocument.Load parses the whole file at once and throws if the file is missing or
            // not well-formed.
            doc = XDocument.Load(path);
        }

        public void Dispose()
        {
            Dispose(true);
            // Nothing is left for the finalizer after an explicit dispose, so the object is taken
            // off the finalization queue.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Both fields are managed references, and they are cleared only on an explicit
                // Dispose, never from the finalizer path.
                if (disposing)
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        path = null;
                    }

                    if (doc != null)
                    {
                        doc = null;
                    }
                }

                disposed = true;
            }
        }

        /// <summary>
        /// 加载xml文件
        /// </summary>
        /// <param name="xmlPath"></param>
        public void Load(string xmlPath)
        {
            // Replaces the current tree and path, so unsaved edits to a previously loaded document
            // are lost.
            path = xmlPath;
            doc = XDocument.Load(path);
        }
        public void ReLoad()
        {
            // Dispose clears path, so the path is kept in a local first and restored before the
            // file is read again. The disposed flag stays true afterwards, so a later Dispose call
            // leaves the fields untouched.
            string pat = path;
            Dispose();
            path = pat;
            doc = XDocument.Load(path);
        }
        public void Save()
        {
            if (doc != null)
            {
                // Writes to the path that was loaded and overwrites that file. Nothing happens
                // when no document is loaded.
                doc.Save(path);
            }
        }

        /// <summary>
        /// 获取某节点属性值
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        /// <param name="keyAttrName">属性名称</param>
        /// <param name="keyAttrValue">属性值</param>
        /// <param name="targetAttrValue">属性名</param>
        /// <returns>获取指定的属性值</returns>
        public string GetNodeAttribute(string nodeName, string keyAttrName, string keyAttrValue, string targetAttrValue)
        {
            string result = string.Empty;
            // With a key attribute name, the first element whose key attribute equals keyAttrValue
            // is chosen. Without one, the first element named nodeName in document order is
            // chosen. The string cast gives null for a missing attribute, so a null keyAttrValue
            // matches elements that lack the key attribute. Example: with <item id="2" name="b"/>,
            // the arguments ("item", "id", "2", "name") return "b".
            if (!string.IsNullOrEmpty(keyAttrName))
            {
                XElement element = doc.Descendants(nodeName).Where(xml => (string)xml.Attribute(keyAttrName) == keyAttrValue).FirstOrDefault();
                if (element != null)
                {
                    // A missing target attribute gives an empty string, the same result as a
                    // missing element, so callers cannot tell these two cases apart.
                    result = (string)element.Attribute(targetAttrValue) ?? string.Empty;
                }
            }
            else
            {
                XElement element = doc.Descendants(nodeName).Select(xml => xml).FirstOrDefault();
                if (element != null)
                {
                    result = (string)element.Attribute(targetAttrValue) ?? string.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取某节点属性值
        /// </summary>
        /// <param name="parentNodeName"></param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="keyAttrName">属性名称</param>
        /// <param name="keyAttrValue">属性值</param>
        /// <param name="targetAttrValue">属性名</param>
        /// <returns>获取指定的属性值</returns>
        public string GetNodeAttribute(string parentNodeName, string nodeName, string keyAttrName, string keyAttrValue, string targetAttrValue)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(keyAttrName))
            {
                // Searches for nodeName elements at any depth below every element named
                // parentNodeName, not only its direct children. The first match in that order
                // wins.
                XElement element = doc.Descendants(parentNodeName).Descendants(nodeName).Where(xml => (string)xml.Attribute(keyAttrName) == keyAttrValue).FirstOrDefault();
                if (element != null)
                {
                    result = (string)element.Attribute(targetAttrValue) ?? string.Empty;
                }
            }
            else
            {
                XElement element = doc.Descendants(parentNodeName).Descendants(nodeName).Select(xml => xml).FirstOrDefault();
                if (element != null)
                {
                    result = (string)element.Attribute(targetAttrValue) ?? string.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取某节点值
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        /// <param name="attrName">属性名称</param>
        /// <param name="attrValue">属性值</param>
        /// <returns>节点值</returns>
        public string GetNodeValue(string nodeName, string attrName, string attrValue)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(attrName))
            {
                XElement element = doc.Descendants(nodeName).Where(xml => (string)xml.Attribute(attrName) == attrValue).FirstOrDefault();
                if (element != null)
                {
                    // Value joins the text of the element and all its descendants, so for
                    // <a>x<b>y</b></a> the result is "xy".
                    result = element.Value;
                }
            }
            else
            {
                XElement element = doc.Descendants(nodeName).Select(xml => xml).FirstOrDefault();
                if (element != null)
                {
                    result = element.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取某节点值
        /// </summary>
        /// <param name="parentNodeName"></param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="attrName">属性名称</param>
        /// <param name="attrValue">属性值</param>
        /// <returns>节点值</returns>
        public string GetNodeValue(string parentNodeName, string nodeName, string attrName, string attrValue)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(attrName))
            {
                // Same search as the two-level GetNodeAttribute: nodeName elements at any depth
                // inside any parentNodeName element.
                XElement element = doc.Descendants(parentNodeName).Descendants(nodeName).Where(xml => (string)xml.Attribute(attrName) == attrValue).FirstOrDefault();
                if (element != null)
                {
                    result = element.Value;
                }
            }
            else
            {
                XElement element = doc.Descendants(parentNodeName).Descendants(nodeName).Select(xml => xml).FirstOrDefault();
                if (element != null)
                {
                    result = element.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// 修改某节点值
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        /// <param name="attrName">属性名称</param>
        /// <param name="attrValue">属性值</param>
        /// <param name="nodeValue">节点值</param>
        public void SetNodeValue(string nodeName, string attrName, string attrValue, string nodeValue)
        {
            IEnumerable<XElement> myIEs;
            if (!string.IsNullOrEmpty(attrName))
            {
                // The query is lazy and runs inside the foreach below, and every matching element
                // is updated, not just the first.
                myIEs = doc.Descendants(nodeName).Where(xml => (string)xml.Attribute(attrName) == attrValue);
            }
            else
            {
                myIEs = doc.Descendants(nodeName).Select(xml => xml);
            }

            foreach (XElement myIE in myIEs)
            {
                // Setting Value replaces all child nodes, child elements included, with a single
                // text node.
                myIE.Value = nodeValue;
            }
        }
        /// <summary>
        /// 修改某节点值
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        /// <param name="attrName">属性名称</param>
        /// <param name="attrValue">属性值</param>
        /// <param name="nodeValue">节点值</param>
        /// <param name="isUpdateFirst">只更新第一个节点</param>
        public void SetNodeValue(string nodeName, string attrName, string attrValue, string nodeValue, Boolean isUpdateFirst)
        {
            IEnumerable<XElement> myIEs;
            if (!string.IsNullOrEmpty(attrName))
            {
                myIEs = doc.Descendants(nodeName).Where(xml => (string)xml.Attribute(attrName) == attrValue);
            }
            else
            {
                myIEs = doc.Descendants(nodeName).Select(xml => xml);
            }

            // false updates every match. true updates only the first match and does nothing when
            // there is no match.
            switch (isUpdateFirst)
            {
                case false:
                    foreach (XElement myIE in myIEs)
                    {
                        myIE.Value = nodeValue;
                    }
                    break;

                case true:
                    XElement oneIE = myIEs.FirstOrDefault();
                    if (oneIE != null)
                    {
                        oneIE.Value = nodeValue;
                    }
                    break;
            }
        }

        /// <summary>
        /// 修改某节点值
        /// </summary>
        /// <param name="parentNodeName"></param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="attrName">属性名称</param>
        /// <param name="attrValue">属性值</param>
        /// <param name="nodeValue">节点值</param>
        public void SetNodeValue(string parentNodeName, string nodeName, string attrName, string attrValue, string nodeValue)
        {
            IEnumerable<XElement> myIEs;
            if (!string.IsNullOrEmpty(attrName))
            {
                // Matches nodeName elements at any depth beneath any element named parentNodeName.
                myIEs = doc.Descendants(parentNodeName).Descendants(nodeName).Where(xml => (string)xml.Attribute(attrName) == attrValue);
            }
            else
            {
                myIEs = doc.Descendants(parentNodeName).Descendants(nodeName).Select(xml => xml);
            }

            foreach (XElement myIE in myIEs)
            {
                myIE.Value = nodeValue;
            }
        }
        /// <summary>
        /// 修改某节点值
        /// </summary>
        /// <param name="parentNodeName"></param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="attrName">属性名称</param>
        /// <param name="attrValue">属性值</param>
        /// <param name="nodeValue">节点值</param>
        /// <param name="isUpdateFirst">只更新第一个节点</param>
        public void SetNodeValue(string parentNodeName, string nodeName, string attrName, string attrValue, string nodeValue, Boolean isUpdateFirst)
        {
            IEnumerable<XElement> myIEs;
            if (!string.IsNullOrEmpty(attrName))
            {
                myIEs = doc.Descendants(parentNodeName).Descendants(nodeName).Where(xml => (string)xml.Attribute(attrName) == attrValue);
            }
            else
            {
                myIEs = doc.Descendants(parentNodeName).Descendants(nodeName).Select(xml => xml);
            }

            // Same switch as the single-level overload: every match, or only the first match when
            // isUpdateFirst is true.
            switch (isUpdateFirst)
            {
                case false:
                    foreach (XElement myIE in myIEs)
                    {
                        myIE.Value = nodeValue;
                    }
                    break;

                case true:
                    XElement oneIE = myIEs.FirstOrDefault();
                    if (oneIE != null)
                    {
                        oneIE.Value = nodeValue;
                    }
                    break;
            }
        }

        /// <summary>
        /// 修改某节点属性
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        /// <param name="keyAttrName">属性名称</param>
        /// <param name="keyAttrValue">属性值</param>
        /// <param name="targetAttrName">属性名称</param>
        /// <param name="targetAttrValue">属性值</param>
        public void SetNodeAttribute(string nodeName, string keyAttrName, string keyAttrValue, string targetAttrName, string targetAttrValue)
        {
            IEnumerable<XElement> myIEs;
            if (!string.IsNullOrEmpty(keyAttrName))
            {
                myIEs = doc.Descendants(nodeName).Where(xml => (string)xml.Attribute(keyAttrName) == keyAttrValue);
            }
            else
            {
                myIEs = doc.Descendants(nodeName).Select(xml => xml);
            }

            foreach (XElement myIE in myIEs)
            {
                // SetAttributeValue adds the attribute when it is absent, and a null
                // targetAttrValue removes the attribute.
                myIE.SetAttributeValue(targetAttrName, targetAttrValue);
            }

        }
        /// <summary>
        /// 修改某节点属性
        /// </summary>
        /// <param name="parentNodeName"></param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="keyAttrName">属性名称</param>
        /// <param name="keyAttrValue">属性值</param>
        /// <param name="targetAttrName">属性名称</param>
        /// <param name="targetAttrValue">属性值</param>
        public void SetNodeAttribute(string parentNodeName, string nodeName, string keyAttrName, string keyAttrValue, string targetAttrName, string targetAttrValue)
        {
            IEnumerable<XElement> myIEs;
            if (!string.IsNullOrEmpty(keyAttrName))
            {
                // With an empty keyAttrName, every nodeName element under any parentNodeName
                // element gets the attribute.
                myIEs = doc.Descendants(parentNodeName).Descendants(nodeName).Where(xml => (string)xml.Attribute(keyAttrName) == keyAttrValue);
            }
            else
            {
                myIEs = doc.Descendants(parentNodeName).Descendants(nodeName).Select(xml => xml);
            }

            foreach (XElement myIE in myIEs)
            {
                myIE.SetAttributeValue(targetAttrName, targetAttrValue);
            }
        }

        /// <summary>
        /// 删除某节点
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        public void RemoveNode(string nodeName)
        {
            IEnumerable<XElement> myIEs = doc.Descendants(nodeName).Select(xml => xml);
            // Matches are copied into a list before anything is removed. Removing elements while
            // the lazy Descendants query is still walking the tree can make the query skip
            // elements.
            List<XElement> myXElements = new List<XElement>();
            foreach (XElement myXElement in myIEs)
            {
                myXElements.Add(myXElement);
            }

            foreach (XElement item in myXElements)
            {
                item.Remove();
            }
        }

        /// <summary>
        /// 删除某节点
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        /// <param name="nodeValue">节点值</param>
        public void RemoveNode(string nodeName, string nodeValue)
        {
            // Compares the full joined text of each element, so an element with children matches
            // only if all of its text together equals nodeValue.
            IEnumerable<XElement> myIEs = doc.Descendants(nodeName).Where(xml => xml.Value == nodeValue);
            List<XElement> myXElements = new List<XElement>();
            foreach (XElement myXElement in myIEs)
            {
                myXElements.Add(myXElement);
            }

            foreach (XElement item in myXElements)
            {
                item.Remove();
            }
        }
        /// <summary>
        /// 删除某节点
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        /// <param name="attrName">属性名称</param>
        /// <param name="attrValue">属性值</param>
        public void RemoveNode(string nodeName, string attrName, string attrValue)
        {
            // Unlike the lookups, this overload has no fallback for an empty name: attrName is
            // always used as the filter.
            IEnumerable<XElement> myIEs = doc.Descendants(nodeName).Where(xml => (string)xml.Attribute(attrName) == attrValue);
            List<XElement> myXElements = new List<XElement>();
            foreach (XElement myXElement in myIEs)
            {
                myXElements.Add(myXElement);
            }

            foreach (XElement item in myXElements)
            {
                item.Remove();
            }
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="parentNodeName">父节点</param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="nodeValue">节点值</param>
        public XElement AddNode(string parentNodeName, string nodeName, string nodeValue)
        {
            // Parents are compared by local name with no namespace, and are found at any depth.
            IEnumerable<XElement> xi = doc.Descendants().Where(xml => xml.Name == parentNodeName);
            XElement myElement = new XElement(nodeName, nodeValue);
            foreach (XElement item in xi)
            {
                // The single new element is attached to the first matching parent. Each later
                // parent receives a copy, because Add copies an element that already has a parent.
                // Edits to the returned element therefore show only under the first parent. When
                // no parent matches, the returned element stays detached from the document.
                item.Add(myElement);
            }

            return myElement;
        }
    }
}
