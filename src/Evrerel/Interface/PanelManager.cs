using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// Keeps the app's panels: each is made from its registered prefab path on first use, put under
	/// this control and laid out here every frame while active. The back key goes to the panel
	/// opened last.
	/// </summary>
	public class PanelManager : Control
	{
		readonly Dictionary<Type, string> _paths = new Dictionary<Type, string>();
		readonly Dictionary<Type, Panel> _panels = new Dictionary<Type, Panel>();
		readonly List<Panel> _openOrder = new List<Panel>();

		public event Action<Panel> OnPanelLoaded;
		public event Action<Panel> OnPanelDidOpen;
		public event Action<Panel> OnPanelDidClose;

		public void RegisterPanel<T>(string path) where T : Panel
		{
			_paths[typeof(T)] = path;
		}

		public T GetPanel<T>() where T : Panel
		{
			Panel panel;
			if (!_panels.TryGetValue(typeof(T), out panel) || panel == null)
			{
				GameObject obj = (GameObject)Instantiate(Resources.Load(_paths[typeof(T)]));
				UIBuild.Adopt(obj.transform, transform);
				panel = obj.GetComponent<T>();
				panel.Manager = this;
				obj.SetActive(false);
				_panels[typeof(T)] = panel;
				if (OnPanelLoaded != null)
				{
					OnPanelLoaded(panel);
				}
			}
			return (T)panel;
		}

		public void Open<T>() where T : Panel
		{
			Panel panel = GetPanel<T>();
			if (panel.Opened)
			{
				return;
			}
			_openOrder.Remove(panel);
			_openOrder.Add(panel);
			panel.BeginOpen();
		}

		public void Close<T>() where T : Panel
		{
			Panel panel;
			if (_panels.TryGetValue(typeof(T), out panel) && panel != null)
			{
				panel.Close();
			}
		}

		public void CloseAll()
		{
			foreach (Panel panel in _panels.Values)
			{
				if (panel != null)
				{
					panel.Close();
				}
			}
		}

		public bool IsAnyOpened
		{
			get
			{
				foreach (Panel panel in _panels.Values)
				{
					if (panel != null && panel.Opened)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsAnyAnimating
		{
			get
			{
				foreach (Panel panel in _panels.Values)
				{
					if (panel != null && panel.Animating)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>Lays the panels out again at once, as after a turn of the screen.</summary>
		public void UpdatePanels()
		{
			Layout(null);
		}

		/// <summary>Hands the back key to the open panel on top; false when none is open.</summary>
		public bool OnBackButtonPressed()
		{
			for (int i = _openOrder.Count - 1; i >= 0; --i)
			{
				Panel panel = _openOrder[i];
				if (panel != null && panel.Opened)
				{
					panel.OnBackButtonPressed();
					return true;
				}
			}
			return false;
		}

		void LateUpdate()
		{
			Layout(null);
		}

		public void PanelDidOpen(Panel panel)
		{
			if (OnPanelDidOpen != null)
			{
				OnPanelDidOpen(panel);
			}
		}

		public void PanelDidClose(Panel panel)
		{
			_openOrder.Remove(panel);
			if (OnPanelDidClose != null)
			{
				OnPanelDidClose(panel);
			}
		}
	}
}
