using System.Collections.Generic;
using System.Linq;

namespace Common
{
  /// <summary>
  /// Counts portions into boxes and containers. All running totals live in the project's counter
  /// objects, and these properties only read and write them.
  /// </summary>
  public class Registrator
  {
    public class RegistationItem
    {
      public Dictionary<Counter, int> Counters;
      public decimal Weight;
    }

    readonly Project m_project;

    /// <summary>
    /// Construction zeroes the project's totals, so values held before this Registrator existed are
    /// discarded.
    /// </summary>
    public Registrator(Project project)
    {
      m_project = project;
      BoxWeight = 0;
      BoxCount = 0;
      PortionCount = 0;
      ContainerCount = 0;
      ContainerWeight = 0;

      // Choosing another operator resets only the operator counters; box and container totals
      // continue.
      m_project.SelectedOperatorChanged += ProjectOnSelectedOperatorChanged;
    }

    public decimal BoxWeight
    {
      get
      {
        return (decimal)m_project.BoxWeight.Value;
      }
      private set
      {
        m_project.BoxWeight.Value = value;
      }
    }

    public decimal BoxCount
    {
      get
      {
        return (decimal)m_project.BoxCount.Value;
      }
      private set
      {
        m_project.BoxCount.Value = value;
      }
    }

    public decimal PortionCount
    {
      get
      {
        return (decimal)m_project.PortionCount.Value;
      }
      private set
      {
        m_project.PortionCount.Value = value;
      }
    }
    public decimal ContainerCount
    {
      get
      {
        return (decimal)m_project.ContainerCount.Value;
      }
      private set
      {
        m_project.ContainerCount.Value = value;
      }
    }

    public decimal ContainerWeight
    {
      get
      {
        return (decimal)m_project.ContainerWeight.Value;
      }
      private set
      {
        m_project.ContainerWeight.Value = value;
      }
    }

    private void ProjectOnSelectedOperatorChanged(object sender, System.EventArgs eventArgs)
    {
      // сбрасываем счетчики оператора
      m_project.OperatorCounters.ToList().ForEach(x => x.Reset());
    }

    public int RegistationsCount
    {
      get
      {
        return m_registrations.Count;
      }
    }

    private readonly List<RegistationItem> m_registrations = new List<RegistationItem>();

    public RegistationItem RegisterPortion(decimal portionWeight)
    {
      // Every counter in every group is incremented once per portion. Each returned id is kept per
      // counter so ReversePortion can pass it back to Decrement. A counter listed in two groups
      // makes ToDictionary throw a duplicate key error after the increments have run.
      Dictionary<Counter, int> counters = m_project.BoxCounters.Concat(m_project.ContainterCounters).Concat(m_project.OperatorCounters).Concat(m_project.UserCounters).Select(x => new { RegId = x.Increment(), Counter = x }).ToDictionary(x => x.Counter, x => x.RegId);

      PortionCount += 1.0M;
      BoxWeight += portionWeight;
      ContainerWeight += portionWeight;

      RegistationItem rItem = new RegistationItem { Counters = counters, Weight = portionWeight };
      m_registrations.Add(rItem);

      return rItem;
    }

    /// <summary>
    /// Weights go back by the portion's own weight. For example, a box at 12.5 after a 2.5 portion
    /// returns to 10.0.
    /// </summary>
    public void ReversePortion(RegistationItem registrationItem)
    {
      m_registrations.Remove(registrationItem);

      foreach (var kvp in registrationItem.Counters)
      {
        kvp.Key.Decrement(kvp.Value);
      }

      PortionCount -= 1.0M;
      BoxWeight -= registrationItem.Weight;
      ContainerWeight -= registrationItem.Weight;
    }

    /// <summary>
    /// Undoes the most recent registration and does nothing when the list is empty.
    /// </summary>
    public void ReversePortion()
    {
      if (m_registrations.Count > 0)
      {
        ReversePortion(m_registrations[m_registrations.Count - 1]);
      }
    }

    /// <summary>
    /// A new box restarts the portion count and box weight and adds one to the box count. Container
    /// weight and container count continue. The earlier box's portions can no longer be reversed.
    /// </summary>
    public void BeginBox()
    {
      PortionCount = 0M;
      BoxWeight = 0M;
      m_registrations.Clear();

      BoxCount += 1.0M;
      // сбрасывем счетчики коробки
      m_project.BoxCounters.ToList().ForEach(x => x.Reset());
    }

    public void CloseBox()
    {
    }

    /// <summary>
    /// A new container restarts box count, box weight, portion count and container weight, but
    /// resets only the container counters. Box counters keep their values until BeginBox. Portions
    /// registered before can no longer be reversed.
    /// </summary>
    public void BeginContainter()
    {
      ContainerCount += 1.0M;
      ContainerWeight = 0M;
      m_registrations.Clear();

      BoxCount = 0M;
      BoxWeight = 0M;
      PortionCount = 0M;
      // сбрасывем счетчики контейнера
      m_project.ContainterCounters.ToList().ForEach(x => x.Reset());
    }

    public void CloseContainter()
    {
    }
  }
}
