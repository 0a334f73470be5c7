/*
 * Stretches the cells of a GridLayoutGroup so its fixed number of columns or rows fills the
 * RectTransform, in edit mode as well as play mode. OnEnable caches both components and sizes the
 * grid once. Update recomputes only when the rect size differs from the one stored at the last
 * pass. An optional cap limits the cell size and splits the leftover space into equal padding on
 * both sides.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class GridStretcher : MonoBehaviour
{
    [SerializeField]
    private bool _applyMaxSize = false;
    [SerializeField]
    private float _maxSize;
    [SerializeField]
    private float _ratio = 1;
    [SerializeField]
    private bool _keepRatio = false;

    GridLayoutGroup _grid;
    Vector2 _size;
    RectTransform _transform;

    void OnEnable()
    {
        if (_grid == null)
        {
            _grid = GetComponent<GridLayoutGroup>();
            _transform = GetComponent<RectTransform>();
            ApplyConstraint();
        }
    }

    private void Update()
    {        
        if(_transform.rect.width!=_size.x || _transform.rect.height != _size.y)
        {
            ApplyConstraint();
        }
    }

    private void ApplyConstraint()
    {
        _size = _transform.rect.size;

        if (_grid.constraint== GridLayoutGroup.Constraint.FixedColumnCount)
        {
            // The width left after the gaps is shared among the columns: a 500-wide rect with 3
            // columns and spacing 10 gives (500 - 20) / 3 = 160.
            float width = (_size.x-((_grid.spacing.x)*(_grid.constraintCount-1)))/ _grid.constraintCount;
            if(_applyMaxSize && width > _maxSize)
            {
                width = _maxSize;
                // Centers the capped cells: with a cap of 100, the cells and gaps take 320 of the
                // 500, so each side gets floor(180 / 2) = 90.
                _grid.padding.left = Mathf.FloorToInt((_size.x - ((width * _grid.constraintCount) + ((_grid.spacing.x) * (_grid.constraintCount - 1)))) / 2);
                _grid.padding.right = _grid.padding.left;
            }
            else
            {
                _grid.padding.left = 0;
                _grid.padding.right = 0;
            }

            float height = _grid.cellSize.y;

            if(_keepRatio)
            {
                // The ratio is width over height, so a 160-wide cell with ratio 2 becomes 80 high.
                height = width / _ratio;
            }

            _grid.cellSize = new Vector2(width, height);
            
        }
        else if (_grid.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            float height = (_size.y - ((_grid.spacing.y) * (_grid.constraintCount - 1))) / _grid.constraintCount; 
            if (_applyMaxSize && height > _maxSize)
            {
                height = _maxSize;
                _grid.padding.top = Mathf.FloorToInt((_size.y - (height * _grid.constraintCount) - ((_grid.spacing.y) * (_grid.constraintCount - 1))) / 2);
                _grid.padding.bottom = _grid.padding.top;
            }
            else
            {
                _grid.padding.top = 0;
                _grid.padding.bottom = 0;
            }

            float width = _grid.cellSize.x;

            if (_keepRatio)
            {
                width = height * _ratio;
            }

            _grid.cellSize = new Vector2(width, height);
        }

    }

}
