/*
 * Shows an XML document as a tree of nodes, each labelled with its name or trimmed text plus its
 * attributes as name=value pairs. Both public Display overloads clear the tree and run the
 * recursive private Display on the document element. The string overload also keeps the raw XML so
 * that a double-click copies it to the clipboard. Any exception becomes a single node holding its
 * message.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace Garlario.Utilities.Gui
{
	public class XmlTreeView : System.Windows.Forms.TreeView
	{
		private string _data;
		
		private System.ComponentModel.IContainer components;

		public XmlTreeView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.DoubleClick += new System.EventHandler(this.TreeView_DoubleClick);
		}

		public void Display(string inData)	
		{
			Nodes.Clear();
			try 
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(inData);
				// Stored only after LoadXml succeeds, so a parse failure leaves the previously
				// copied text in place.
				this._data = inData;
				BeginUpdate();
				Display(doc.DocumentElement,Nodes);
				EndUpdate();
				if (Nodes.Count > 0)
					Nodes[0].EnsureVisible();
			} 
			catch (Exception e) {
				Nodes.Add(e.Message);
			}
		}

		public void Display(XmlDocument xmlDoc)	
		{
			Nodes.Clear();
			try 
			{
				// A document passed as an object has no source string, so a double-click copies
				// nothing after this call.
				this._data = "";
				BeginUpdate();
				Display(xmlDoc.DocumentElement,Nodes);
				EndUpdate();
				if (Nodes.Count > 0)
					Nodes[0].EnsureVisible();
			} 
			catch (Exception e) {
				Nodes.Add(e.Message);
			}
		}

		private void Display(XmlNode inNode,TreeNodeCollection inCollection)	
		{
			TreeNode itemNode = new TreeNode(
				inNode.NodeType == XmlNodeType.Text ? inNode.InnerText.Trim() : inNode.Name
				);
			inCollection.Add(itemNode);
			itemNode.Tag = inNode;
			
			foreach(XmlNode node in inNode.ChildNodes)	
				Display(node,itemNode.Nodes);
			
			if(inNode.Attributes != null)	
				foreach(XmlNode attr in inNode.Attributes)
					itemNode.Text += " " + attr.Name + "=" + attr.Value;
			
			// Text nodes are black and all other node types blue; every node is expanded as it is
			// built.
			itemNode.ForeColor = inNode.NodeType == XmlNodeType.Text? Color.Black: Color.Blue;
			itemNode.Expand();
		}

		private void TreeView_DoubleClick(object sender, System.EventArgs e)
		{
			if (!string.IsNullOrEmpty(this._data))
				Clipboard.SetDataObject(this._data);
		}

		protected override void Dispose( bool disposing ) 
		{
			if( disposing ) 
			{
				if(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
