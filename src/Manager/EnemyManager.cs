/*
 * Keeps the list of enemies so a level can switch all of them off at once or forget them.
 */
using System.Collections.Generic;
using GE.World.Entities;

namespace GE.Manager
{
    /// <summary>
    /// Register of the level's enemies; every enemy adds itself when it is made.
    /// </summary>
    class EnemyManager
    {
        private static EnemyManager m_instance = new EnemyManager();
        public static EnemyManager Instance
        {
            get { return m_instance; }
        }

        private List<EnemyEntity> m_listEnemies;

        private EnemyManager()
        {
            m_listEnemies = new List<EnemyEntity>();
        }

        /// <summary>
        /// Duplicates are kept, so an enemy added twice is deactivated twice.
        /// </summary>
        public void addEnemies(EnemyEntity enemy)
        {
            m_listEnemies.Add(enemy);
        }

        public void clear()
        {
            // Only drops the references; the enemies are not deactivated by this call.
            m_listEnemies.Clear();
        }

        public void deactivate()
        {
            foreach (EnemyEntity enemy in m_listEnemies)
                enemy.deactivate();
        }
    }
}
