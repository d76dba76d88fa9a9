/*
 * Generates a maze on a width×height grid of cells, where each cell stores only whether its right
 * and bottom walls are open. A recursive depth-first search from (0,0) opens walls along a
 * spanning tree, the result is printed, and then about 30% of the remaining inner walls are opened
 * at random to add loops. Because the random seed is fixed, the same size always gives the same
 * layout.
 */
using System;

public class LevelGeneratorSystem {
    /// <summary>
    /// A wall between two cells is stored on the left or upper cell of the pair.
    /// </summary>
    UnManagedArray2D<Cell> map;
    public int width { get => map.width; }
    public int height { get => map.height; }
    public unsafe void generate(int width, int height) {
        map = new UnManagedArray2D<Cell>(width, height);
        map.zeroMemory();
        Random random = new Random(12345);
        Direction[] directions = new Direction[] { Direction.Up, Direction.Down, Direction.Left, Direction.Right };
        
        // Marks the cell visited and tries its four neighbours in shuffled order, opening the wall
        // to each unvisited one and recursing into it; the recursion can be as deep as the number
        // of cells.
        void run(int x, int y) {
            Cell* cell = map.get(x, y);
            cell->visited = true;
            Direction[] order = (Direction[])directions.Clone();
            SUtil.shuffle(order, random);
            foreach(Direction dir in order) {
                int nx = x;
                int ny = y;
                
                switch(dir) {
                    case Direction.Up:    ny -= 1; break;
                    case Direction.Down:  ny += 1; break;
                    case Direction.Right: nx += 1; break;
                    case Direction.Left:  nx -= 1; break;
                }

                if(!map.isPointValid(nx, ny)) continue;

                Cell* next = map.get(nx, ny);
                if(next->visited) continue;
                setOpen(x, y, dir, true);
                run(nx, ny);
            }
        }
        run(0, 0);
        draw();

        int inCount = 0;
        
        // Counts closed walls, skipping the last row and column, so the outer border is never
        // counted.
        for(int y = 0; y < map.height - 1; y++){
            for(int x = 0; x < map.width - 1; x++){
                Cell* cell = map.get(x, y);
                if(!cell->openBottom) inCount += 1;
                if(!cell->openRight) inCount += 1;
            }
        }

        // For example, 20 closed walls gives 6 openings; each attempt is retried until it hits a
        // closed wall, and coordinates stay within 0..width-2 and 0..height-2.
        int count = (int)(inCount * 0.3f);
        for(int i = 0; i < count; i++) {
            while (true) {
                int x = random.Next(map.width - 1);
                int y = random.Next(map.height - 1);
                bool right = random.Next(0, 2) == 0;
                
                Cell* cell = map.get(x, y);

                if(right) {
                    if(cell->openRight) continue;
                    cell->openRight = true;
                }
                else {
                    if(cell->openBottom) continue;
                    cell->openBottom = true;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Left and Up are stored on the neighbour's right or bottom flag; a neighbour off the grid
    /// throws.
    /// </summary>
    unsafe void setOpen(int x, int y, Direction direction, bool value) {
        switch(direction) {
            case Direction.Right:
                map.get(x, y)->openRight = value;
                break;
            case Direction.Down:
                map.get(x, y)->openBottom = value;
                break;
            case Direction.Left:
                if(!map.isPointValid(x - 1, y)) throw new Exception();
                map.get(x - 1, y)->openRight = value;
                break;
            case Direction.Up:
                if(!map.isPointValid(x, y - 1)) throw new Exception();
                map.get(x, y - 1)->openBottom = value;
                break;
        }
    }
    
    /// <summary>
    /// Prints two text rows per cell row, with '#' for closed walls and wall corners.
    /// </summary>
    public unsafe void draw() {
        for(int y = 0; y < map.height; y++) {
            for(int x = 0; x < map.width; x++) {
                Console.Write(' ');
                Console.Write(map.get(x, y)->openRight ? ' ' : '#');
            }
            Console.WriteLine();
            for(int x = 0; x < map.width; x++) {
                Console.Write(map.get(x, y)->openBottom ? ' ' : '#');
                Console.Write('#');
            }
            Console.WriteLine();
        }
        Console.WriteLine();
    }
    
    /// <summary>
    /// Unlike setOpen, a Left or Up neighbour off the grid reports false instead of throwing.
    /// </summary>
    public unsafe bool getOpen(int x, int y, Direction direction) {
        switch(direction) {
            case Direction.Right: return map.get(x, y)->openRight;
            case Direction.Down:  return map.get(x, y)->openBottom;
            case Direction.Left:  
                if(!map.isPointValid(x - 1, y)) return false;
                return map.get(x - 1, y)->openRight;
            case Direction.Up:    
                if(!map.isPointValid(x, y - 1)) return false;
                return map.get(x, y - 1)->openBottom;
        }
        throw new Exception();
    }
}
