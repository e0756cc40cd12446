-- Content database app.db, built by the update server stand-in (stubs/UpdateServer) and delivered on first run.

-- Tables: one per content model ([Table]/[Column] names); structure, character and bubble hold all their subtypes' columns.
CREATE TABLE achievement (achievement_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, order_id INTEGER, name VARCHAR,
  star_level INTEGER, action_type VARCHAR, reference_type VARCHAR, type_name VARCHAR, description VARCHAR,
  keep_record INTEGER, amount INTEGER, level INTEGER, gem_reward INTEGER, level_reward INTEGER, period INTEGER,
  google_achievement_id VARCHAR, apple_achievement_id VARCHAR, amazon_achievement_id VARCHAR, icon_path VARCHAR);
CREATE TABLE adjacent_tile_group (adjacent_tile_group_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  tile_group_1_id INTEGER, tile_group_2_id INTEGER);
CREATE TABLE adventure_config (adventure_config_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, structure_id INTEGER,
  total_item_count INTEGER, combination_multiplier1 FLOAT, combination_multiplier2 FLOAT,
  combination_multiplier3 FLOAT, cooldown_period INTEGER, earn_xp INTEGER);
CREATE TABLE adventure_reward_chance (adventure_reward_chance_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  structure_id INTEGER, random_type VARCHAR, total_item_count INTEGER, item_id INTEGER, item_quantity INTEGER,
  unlock_level INTEGER, item_chance FLOAT);
CREATE TABLE bubble (bubble_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, character_id INTEGER, bubble_type VARCHAR,
  text VARCHAR, text_type VARCHAR, animation_type VARCHAR, action_type VARCHAR, haggle INTEGER);
CREATE TABLE character (character_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, character_type VARCHAR,
  character_name VARCHAR, description VARCHAR, gender VARCHAR, unlock_level INTEGER, unlock_structure_id INTEGER,
  buy_coin INTEGER, buy_gem INTEGER, can_buy INTEGER, icon_path VARCHAR, bundle_name VARCHAR, prefab_path VARCHAR,
  unlock_bus_stop_rating INTEGER, stay_period INTEGER, desire_structure_id INTEGER, desire_item_id INTEGER,
  cooldown_time INTEGER, earn_item_id INTEGER);
CREATE TABLE dialog (dialog_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, dialog_group_id INTEGER,
  dialog_order INTEGER, character_id INTEGER, animation VARCHAR, dialog_text VARCHAR);
CREATE TABLE dialog_group (dialog_group_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL);
CREATE TABLE drop_chance_zone (drop_chance_zone_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  rare_chance_zone INTEGER, start_chance_zone INTEGER, high_chance_zone INTEGER, no_chance_zone INTEGER);
CREATE TABLE drop_sequence (drop_sequence_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, rare_chance_zone INTEGER,
  item_id INTEGER);
CREATE TABLE expansion_item_chance (item_id INTEGER PRIMARY KEY NOT NULL, chance FLOAT);
CREATE TABLE facility_event (facility_event_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, structure_id INTEGER,
  event_name VARCHAR, event INTEGER, icon_path VARCHAR, unlock_level INTEGER, period INTEGER, earn_type VARCHAR,
  earn_amount INTEGER);
CREATE TABLE facility_event_character (facility_event_character_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  facility_event_id INTEGER, asset_bundle_name VARCHAR, prefab_path VARCHAR, event_spot INTEGER);
CREATE TABLE factory_slot (factory_slot_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, structure_id INTEGER,
  slot INTEGER, unlock_gem INTEGER);
CREATE TABLE fetcher_reward_chance (fetcher_reward_chance_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  structure_id INTEGER, total_cart INTEGER, cart INTEGER, unlock_level INTEGER, item_id INTEGER,
  item_quantity INTEGER, item_chance FLOAT);
CREATE TABLE general_config (general_config_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  train_raw_item_load_xp_multiplier FLOAT, train_craft_item_load_xp_multiplier FLOAT,
  train_raw_item_reward_coin_multiplier FLOAT, train_raw_item_reward_xp_multiplier FLOAT,
  train_craft_item_reward_coin_multiplier FLOAT, train_craft_item_reward_xp_multiplier FLOAT,
  guest_item_order_coin_multiplier FLOAT, guest_item_order_xp_multiplier FLOAT,
  unique_guest_item_order_coin_multiplier FLOAT, unique_guest_item_order_xp_multiplier FLOAT,
  craft_xp_multiplier FLOAT, feed_pet_xp_multiplier FLOAT, second_per_gem INTEGER,
  adventure_not_enough_item_amount1 INTEGER, adventure_not_enough_item_amount2 INTEGER,
  adventure_not_enough_item_amount3 INTEGER, adventure_not_enough_item_amount4 INTEGER,
  special_wine_first_time_craft_reward FLOAT, guest_item_desire_refresh_period INTEGER,
  unique_guest_item_desire_refresh_period INTEGER, storage_sell_coin_multiplier FLOAT,
  order_board_coin_group_coin_multiplier FLOAT, order_board_coin_group_xp_multipler FLOAT,
  order_board_xp_group_coin_multiplier FLOAT, order_board_xp_group_xp_multipler FLOAT,
  order_board_item_level_range INTEGER);
CREATE TABLE iap_product (iap_product_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, currency_type VARCHAR,
  name VARCHAR, amount INTEGER, bonus VARCHAR, description VARCHAR, sku VARCHAR, purchase_cost FLOAT,
  icon_path VARCHAR);
CREATE TABLE item (item_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, item_type VARCHAR, unlock_level INTEGER,
  item_name VARCHAR, description VARCHAR, load_type VARCHAR, food_type VARCHAR, item_recipe_level INTEGER,
  effort_value INTEGER, buy_gem INTEGER, sell_coin INTEGER, sell_xp INTEGER, icon_path VARCHAR);
CREATE TABLE item_craft_recipe (item_craft_recipe_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, item_id INTEGER,
  structure_id INTEGER, craft_period INTEGER, quantity INTEGER, earn_xp INTEGER);
CREATE TABLE item_order_sequence (item_order_sequence_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  order_type VARCHAR, item_id INTEGER, count INTEGER);
CREATE TABLE item_requirement (item_requirement_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, type VARCHAR,
  reference_id INTEGER, reference_param INTEGER, item_id INTEGER, quantity INTEGER);
CREATE TABLE item_reward (item_reward_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, type VARCHAR,
  level_up_xp INTEGER, reference_id INTEGER, item_id INTEGER, quantity INTEGER);
CREATE TABLE level_bundle_mapping (level INTEGER PRIMARY KEY NOT NULL, notify_level INTEGER,
  structure_bundle_name VARCHAR, character_bundle_name VARCHAR);
CREATE TABLE level_config (level INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, level_up_xp INTEGER, earn_coin INTEGER,
  earn_gem INTEGER, train_min_time INTEGER, train_max_time INTEGER, train_raw_item_effort_value INTEGER,
  train_raw_item_max_quantity INTEGER, train_raw_item_cart INTEGER, train_craft_item_effort_value INTEGER,
  train_craft_item_max_quantity INTEGER, train_craft_item_cart INTEGER, train_session_reset_time INTEGER,
  guest_item_order_max_quantity INTEGER);
CREATE TABLE locked_user_structure (locked_user_structure_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  structure_id INTEGER, rating INTEGER, position_x FLOAT, position_z FLOAT, rotation INTEGER, tile_group_id INTEGER);
CREATE TABLE order_board_character (order_board_character_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  character_name VARCHAR, icon_path VARCHAR);
CREATE TABLE order_board_config (order_board_config_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  single_order_count INTEGER, double_order_count INTEGER, triple_order_count INTEGER, quadruple_order_count INTEGER,
  penta_order_count INTEGER, hexa_order_count INTEGER, refresh_time INTEGER, coin_group_chance FLOAT,
  xp_group_chance FLOAT, single_min_effort_value INTEGER, single_max_effort_value INTEGER,
  double_min_effort_value INTEGER, double_max_effort_value INTEGER, triple_min_effort_value INTEGER,
  triple_max_effort_value INTEGER, raw_item_chance FLOAT, craft_item_chance FLOAT);
CREATE TABLE pet_reward_chance (pet_reward_chance_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, character_id INTEGER,
  reward_currency_type VARCHAR, item_id INTEGER, reward_quantity INTEGER, reward_chance FLOAT);
CREATE TABLE resource_item (resource_item_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, structure_id INTEGER,
  item_id INTEGER, quantity INTEGER);
CREATE TABLE serving_spot_type (serving_spot_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, structure_id INTEGER,
  food_type VARCHAR);
CREATE TABLE session_config (session INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  train_raw_item_base_effort_value INTEGER, train_craft_item_base_effort_value INTEGER,
  guest_item_min_effort_value INTEGER, guest_item_max_effort_value INTEGER,
  unique_guest_item_min_effort_value INTEGER, unique_guest_item_max_effort_value INTEGER,
  order_board_single_effort_value_multiplier FLOAT, order_board_double_effort_value_multiplier FLOAT,
  order_board_triple_effort_value_multiplier FLOAT);
CREATE TABLE special_wine_craft_config (item_id INTEGER PRIMARY KEY NOT NULL, craft_period INTEGER);
CREATE TABLE special_wine_haggle (special_wine_haggle_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  character_id INTEGER, haggle INTEGER, leave_chance FLOAT, reward_type VARCHAR, item_id INTEGER, multiplier FLOAT,
  item_quantity INTEGER);
CREATE TABLE special_wine_ingredient (special_wine_ingredient_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  structure_id INTEGER, slot INTEGER, ingredient_type VARCHAR);
CREATE TABLE special_wine_item_config (item_id INTEGER PRIMARY KEY NOT NULL, special_item_id INTEGER, haggle INTEGER,
  star1_chance FLOAT, star1_leave_reduce FLOAT, star2_chance FLOAT, star2_leave_reduce FLOAT, star3_chance FLOAT,
  star3_leave_reduce FLOAT);
CREATE TABLE special_wine_item_requirement (
  special_wine_item_requirement_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, special_wine_item_id INTEGER,
  item_id INTEGER, quantity INTEGER, is_hidden INTEGER);
CREATE TABLE spot_animation (spot_animation_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, structure_id INTEGER,
  spot_info VARCHAR, attachment VARCHAR, bone_name VARCHAR);
CREATE TABLE structure (structure_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, structure_type VARCHAR,
  structure_name VARCHAR, description VARCHAR, size_x INTEGER, size_z INTEGER, can_move INTEGER, need_worker INTEGER,
  is_special INTEGER, bonus_guest_stay_period INTEGER, serve_period INTEGER, is_animal_type INTEGER,
  remove_period INTEGER, remove_xp INTEGER, search_period INTEGER, cooldown_period INTEGER, search_xp INTEGER,
  earn_gem INTEGER, earn_coin INTEGER);
CREATE TABLE structure_boost (structure_boost_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, structure_id INTEGER,
  boost_type VARCHAR, boost_count INTEGER, boost_multiplier FLOAT, start_boost_rating INTEGER,
  max_boost_rating INTEGER);
CREATE TABLE structure_build_count (structure_id INTEGER, count INTEGER, unlock_level INTEGER, build_coin INTEGER,
  build_gem INTEGER, build_period INTEGER, earn_xp INTEGER);
CREATE TABLE structure_rating (structure_id INTEGER, rating INTEGER, unlock_level INTEGER, upgrade_coin INTEGER,
  upgrade_gem INTEGER, upgrade_period INTEGER, earn_xp INTEGER, spot_count INTEGER, storage_count INTEGER,
  resort_capacity INTEGER, icon_path VARCHAR, bundle_name VARCHAR, prefab_path VARCHAR);
CREATE TABLE structure_repair (structure_id INTEGER, unlock_level INTEGER, repair_coin INTEGER, repair_period INTEGER,
  earn_xp INTEGER);
CREATE TABLE tile_group (tile_group_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, unlock_level INTEGER,
  available INTEGER, unlock_coin INTEGER, earn_xp INTEGER, position_x FLOAT, position_z FLOAT);
CREATE TABLE tutorial_dialog (tutorial_name VARCHAR, tutorial_prerequisite VARCHAR, unlock_level INTEGER,
  character_id INTEGER, animation VARCHAR, dialog_text VARCHAR, is_check_point INTEGER, finish_close_dialog INTEGER);
CREATE TABLE vehicle (vehicle_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, vehicle_type VARCHAR,
  require_structure_id INTEGER, icon_path VARCHAR, bundle_name VARCHAR, prefab_path VARCHAR);
CREATE TABLE vehicle_rating (vehicle_rating_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, vehicle_id INTEGER,
  rating INTEGER, spawn_period INTEGER);

-- Rows: a small resort. Land 1 is the free start land (unlock_coin 1): its locked structures become the new player's.

-- One row of game-wide multipliers; second_per_gem prices a rush in gems.
INSERT INTO general_config VALUES (1, 1.0, 1.5, 1.0, 1.0, 1.5, 1.5, 1.0, 1.0, 1.5, 1.5, 1.0, 1.0, 60, 1, 2, 3, 4, 0.5, 60, 120,
  1.0, 1.5, 0.5, 0.5, 1.5, 5);

-- Per level: xp to the next level, coins and gems given on reaching it (level 1: the start purse), the train's order.
INSERT INTO level_config VALUES (1, 30, 1000, 20, 1, 2, 10, 5, 2, 12, 3, 1, 3600, 1), (2, 60, 200, 2, 1, 2, 12, 5, 2, 14, 3, 1, 3600, 1),
  (3, 120, 300, 3, 2, 3, 14, 6, 2, 16, 3, 1, 3600, 1), (4, 200, 400, 4, 2, 3, 16, 6, 3, 18, 4, 1, 3600, 2),
  (5, 300, 500, 5, 2, 4, 18, 8, 3, 20, 4, 2, 3600, 2);
-- Level-up rewards (reference_id: the level left).
INSERT INTO item_reward VALUES (1, 'level', 0, 1, 5, 2), (2, 'level', 0, 2, 6, 1);

-- Effort values per session; the session counters cycle through these rows.
INSERT INTO session_config VALUES (1, 2, 4, 1, 4, 4, 8, 1.0, 1.0, 1.0), (2, 4, 6, 2, 6, 6, 10, 1.2, 1.1, 1.0),
  (3, 6, 8, 3, 8, 8, 12, 1.4, 1.2, 1.1);

-- Order board, one row per level (the id is the level); the characters who post the orders (one per open order).
INSERT INTO order_board_config VALUES (1, 2, 1, 0, 0, 0, 0, 60, 0.5, 0.5, 4, 8, 6, 12, 10, 16, 0.6, 0.4),
  (2, 2, 1, 0, 0, 0, 0, 60, 0.5, 0.5, 4, 8, 6, 12, 10, 16, 0.6, 0.4), (3, 2, 1, 1, 0, 0, 0, 90, 0.5, 0.5, 6, 10, 8, 14, 12, 18, 0.5, 0.5),
  (4, 2, 2, 1, 0, 0, 0, 90, 0.5, 0.5, 6, 10, 8, 14, 12, 18, 0.5, 0.5), (5, 3, 2, 1, 0, 0, 0, 120, 0.5, 0.5, 8, 12, 10, 16, 14, 20, 0.5, 0.5);
INSERT INTO order_board_character VALUES (1, 'Captain Jack', 'person'), (2, 'Aunt May', 'person'), (3, 'Old Sailor', 'person'),
  (4, 'Lifeguard', 'person'), (5, 'Chef Luigi', 'person'), (6, 'Fisherman', 'person');
-- The first order and the first guest's wish ask for berries.
INSERT INTO item_order_sequence VALUES (1, 'order_board', 1, 1), (2, 'guest', 1, 1);

-- Items: raw ones grow on resources, crafted ones come from the factory, expansion items are tools (drops and rewards),
-- ice comes by train, the unique guest brings rum; food_type 'not_servable' keeps an item off guests' wishes.
INSERT INTO item VALUES
  (1, 'raw', 1, 'Berries', 'Fresh berries', 'loadable', 'fruit', 0, 2, 1, 5, 1, 'berries'),
  (2, 'raw', 1, 'Coconut', 'A ripe coconut', 'loadable', 'fruit', 0, 3, 1, 8, 1, 'coconut'),
  (3, 'crafted', 1, 'Berry Parfait', 'Berries and cream', 'loadable', 'dessert', 1, 6, 3, 20, 3, 'berry_parfait'),
  (4, 'crafted', 1, 'Coconut Dessert', 'Coconut and berries', 'loadable', 'dessert', 2, 10, 4, 35, 5, 'coconut_dessert'),
  (5, 'expansion', 1, 'Shovel', 'Clears rocks', 'none', 'not_servable', 0, 0, 5, 10, 1, 'shovel'),
  (6, 'expansion', 1, 'Hammer', 'For upgrades', 'none', 'not_servable', 0, 0, 5, 10, 1, 'hammer'),
  (7, 'expansion', 1, 'Key', 'Opens chests and land', 'none', 'not_servable', 0, 0, 5, 10, 1, 'key'),
  (8, 'unique_guest', 2, 'Rum', 'The old pirate''s rum', 'none', 'not_servable', 0, 0, 10, 50, 5, 'message_in_a_bottle'),
  (9, 'special_wine', 3, 'Coconut Rum', 'The house special', 'none', 'not_servable', 0, 0, 20, 200, 20, 'coconut_cocktail'),
  (10, 'raw', 3, 'Ice', 'Comes by train', 'none', 'not_servable', 0, 3, 2, 10, 1, 'ice'),
  (11, 'raw', 2, 'Barley', 'Grows on the barley plot', 'loadable', 'not_servable', 0, 2, 1, 5, 1, 'barley'),
  (12, 'crafted', 2, 'Flour', 'Ground in the windmill', 'loadable', 'not_servable', 1, 6, 3, 20, 3, 'flour');
-- Tools drop while searching resources: the zones pace the drops, the sequence fixes the first ones.
INSERT INTO drop_chance_zone VALUES (1, 5, 2, 3, 2);
INSERT INTO drop_sequence VALUES (1, 0, 5), (2, 0, 6);
INSERT INTO expansion_item_chance VALUES (5, 0.3), (6, 0.3), (7, 0.2);

-- Land: 1 is free, 2 costs coins, 3 needs level 3, coins and a key, 4 is not available yet.
INSERT INTO tile_group VALUES (1, 1, 1, 1, 0, 30, 20), (2, 1, 1, 500, 10, 50, 20), (3, 3, 1, 2000, 30, 30, 40), (4, 5, 0, 5000, 50, 50, 40);
INSERT INTO adjacent_tile_group VALUES (1, 1, 2), (2, 1, 3), (3, 2, 4), (4, 3, 4);

-- Structures: one table for every type; each type sets its own columns.
INSERT INTO structure (structure_id, structure_type, structure_name, description, size_x, size_z, can_move, need_worker, is_special) VALUES
  (1, 'storage', 'Storage', 'Keeps your items', 3, 3, 1, 1, 0),
  (2, 'house', 'House', 'Home of the resort', 4, 4, 0, 1, 0),
  (3, 'vehicle_stop', 'Bus Stop', 'Guests arrive here', 3, 2, 0, 1, 0),
  (4, 'serving_spot', 'Private Dining', 'Guests eat here', 2, 2, 1, 1, 0),
  (5, 'fetcher', 'Train Station', 'Send goods by train', 4, 2, 0, 1, 0),
  (6, 'order_board', 'Order Board', 'Orders from the island', 2, 1, 1, 0, 0),
  (13, 'pet_house', 'Pet House', 'A pet lives here', 2, 2, 1, 1, 1),
  (14, 'adventure', 'Dive Center', 'Dive for treasures', 3, 3, 0, 1, 0),
  (15, 'special_wine_factory', 'Winery', 'Blends special wine', 3, 3, 0, 1, 0),
  (16, 'special_wine_storage', 'Wine Shelf', 'Keeps special wine', 2, 1, 1, 0, 0);
INSERT INTO structure (structure_id, structure_type, structure_name, description, size_x, size_z, can_move, need_worker, is_special,
  search_period, cooldown_period, search_xp, earn_gem) VALUES
  (7, 'resource', 'Berry Bush', 'Grows berries', 2, 2, 1, 1, 0, 30, 60, 2, 0),
  (8, 'resource', 'Coconut Tree', 'Grows coconuts', 2, 2, 1, 1, 0, 60, 120, 3, 0),
  (19, 'resource', 'Barley Plot', 'Grows barley', 2, 2, 1, 1, 0, 30, 60, 2, 0);
INSERT INTO structure (structure_id, structure_type, structure_name, description, size_x, size_z, can_move, need_worker, is_special,
  is_animal_type) VALUES (9, 'factory', 'Cafe', 'Makes desserts', 3, 3, 1, 1, 0, 0),
  (20, 'factory', 'Windmill', 'Grinds flour', 3, 3, 1, 1, 0, 0), (21, 'factory', 'Feed Maker', 'Makes animal feed', 3, 3, 1, 1, 0, 0),
  (22, 'factory', 'Chicken', 'Lays eggs', 1, 1, 1, 0, 0, 1);
INSERT INTO structure (structure_id, structure_type, structure_name, description, size_x, size_z, can_move, need_worker, is_special,
  remove_period, remove_xp, earn_coin, earn_gem) VALUES
  (10, 'obstacle', 'Weird Shaped Rock', 'Clear it with a shovel', 2, 2, 0, 1, 0, 30, 5, 0, 0),
  (18, 'treasure_box', 'Old Chest', 'Dug up by a pet', 1, 1, 0, 1, 0, 10, 5, 50, 1);
INSERT INTO structure (structure_id, structure_type, structure_name, description, size_x, size_z, can_move, need_worker, is_special,
  bonus_guest_stay_period) VALUES (11, 'decoration', 'Hammock', 'Guests stay longer', 1, 1, 1, 0, 0, 60);
INSERT INTO structure (structure_id, structure_type, structure_name, description, size_x, size_z, can_move, need_worker, is_special,
  serve_period) VALUES (12, 'facility', 'Jacuzzi', 'Guests relax here', 2, 2, 1, 1, 0, 30);
INSERT INTO structure (structure_id, structure_type, structure_name, description, size_x, size_z, can_move, need_worker, is_special,
  cooldown_period) VALUES (17, 'special_wine_table', 'Tasting Table', 'The wine dealer haggles here', 2, 2, 0, 0, 0, 300);

-- Ratings: rating 1 for every structure (its icon and capacities), higher ratings where it can be upgraded.
INSERT INTO structure_rating VALUES
  (1, 1, 1, 0, 0, 0, 0, 0, 50, 0, 'storage', 'structures', 'Structures/Storage'),
  (1, 2, 2, 200, 0, 60, 10, 0, 75, 0, 'storage', 'structures', 'Structures/Storage'),
  (2, 1, 1, 0, 0, 0, 0, 2, 0, 10, 'house_section', 'structures', 'Structures/House'),
  (2, 2, 2, 0, 0, 0, 20, 2, 0, 20, 'house_section', 'structures', 'Structures/House'),
  (3, 1, 1, 0, 0, 0, 0, 2, 0, 2, 'bus', 'structures', 'Structures/BusStop'),
  (3, 2, 2, 300, 0, 60, 15, 3, 0, 3, 'bus', 'structures', 'Structures/BusStop'),
  (4, 1, 1, 0, 0, 0, 5, 2, 0, 0, 'private_dining_1', 'structures', 'Structures/PrivateDining'),
  (5, 1, 1, 0, 0, 0, 0, 0, 0, 0, 'train_icon', 'structures', 'Structures/TrainStation'),
  (6, 1, 1, 0, 0, 0, 0, 0, 0, 0, 'orderboard_icon', 'structures', 'Structures/OrderBoard'),
  (7, 1, 1, 0, 0, 0, 2, 1, 0, 0, 'berry_bush', 'structures', 'Structures/BerryBush'),
  (8, 1, 2, 0, 0, 0, 3, 1, 0, 0, 'coconut_tree', 'structures', 'Structures/CoconutTree'),
  (9, 1, 1, 0, 0, 0, 5, 1, 0, 0, 'cafe', 'structures', 'Structures/Cafe'),
  (10, 1, 1, 0, 0, 0, 0, 1, 0, 0, 'weird_shaped_rock', 'structures', 'Structures/Rock'),
  (11, 1, 1, 0, 0, 0, 2, 0, 0, 0, 'hammock_1', 'structures', 'Structures/Hammock'),
  (12, 1, 2, 0, 0, 0, 8, 2, 0, 0, 'jacuzzi_1', 'structures', 'Structures/Jacuzzi'),
  (13, 1, 2, 0, 0, 0, 5, 1, 0, 0, 'animal_icon', 'structures', 'Structures/PetHouse'),
  (14, 1, 3, 0, 0, 0, 0, 1, 0, 0, 'dive_center_1', 'structures', 'Structures/DiveCenter'),
  (15, 1, 3, 0, 0, 0, 0, 1, 0, 0, 'special_icon', 'structures', 'Structures/Winery'),
  (16, 1, 3, 0, 0, 0, 0, 0, 2, 0, 'shelf', 'structures', 'Structures/WineShelf'),
  (16, 2, 3, 0, 10, 0, 10, 0, 4, 0, 'shelf', 'structures', 'Structures/WineShelf'),
  (17, 1, 3, 0, 0, 0, 0, 1, 0, 0, 'special_frame', 'structures', 'Structures/TastingTable'),
  (18, 1, 1, 0, 0, 0, 0, 1, 0, 0, 'old_chest', 'structures', 'Structures/OldChest'),
  (19, 1, 1, 0, 0, 0, 2, 1, 0, 0, 'barley_plot', 'structures', 'Structures/BarleyPlot'),
  (20, 1, 1, 0, 0, 0, 5, 1, 0, 0, 'windmill', 'structures', 'Structures/Windmill'),
  (21, 1, 1, 0, 0, 0, 5, 1, 0, 0, 'feed_maker', 'structures', 'Structures/FeedMaker'),
  (22, 1, 2, 0, 0, 0, 3, 1, 0, 0, 'chicken', 'structures', 'Structures/Chicken');
-- Structures that start broken and what mending them costs.
INSERT INTO structure_repair VALUES (1, 1, 50, 10, 5), (2, 1, 20, 10, 10), (3, 1, 100, 20, 10), (15, 3, 500, 60, 20);
-- What building the n-th copy costs, for the structures the build panel offers.
INSERT INTO structure_build_count VALUES
  (4, 1, 1, 300, 0, 30, 5), (4, 2, 2, 600, 0, 60, 5), (7, 1, 1, 50, 0, 10, 2), (7, 2, 1, 100, 0, 10, 2), (7, 3, 2, 150, 0, 20, 2),
  (8, 1, 2, 150, 0, 20, 3), (9, 1, 1, 400, 0, 60, 5), (9, 2, 3, 800, 0, 120, 8), (11, 1, 1, 100, 0, 0, 2), (11, 2, 2, 200, 0, 0, 2),
  (12, 1, 2, 600, 0, 60, 8), (13, 1, 2, 0, 10, 30, 5), (15, 1, 3, 1500, 0, 120, 20), (19, 1, 1, 50, 0, 10, 2),
  (20, 1, 1, 400, 0, 60, 5), (20, 2, 2, 400, 0, 60, 5),
  (21, 1, 1, 400, 0, 60, 5), (22, 1, 2, 100, 0, 0, 3);
-- Items the actions take: build (param: the copy), repair, upgrade (param: the new rating), remove, craft (a recipe),
-- event (a facility event), adventure (what a dive may take), tile_group (land), character (buying one),
-- boost (param: the boost rating).
INSERT INTO item_requirement VALUES
  (1, 'build', 9, 2, 6, 1), (2, 'upgrade', 1, 2, 6, 2), (3, 'upgrade', 3, 2, 6, 1), (4, 'remove', 10, 1, 5, 1),
  (5, 'remove', 18, 1, 7, 1), (6, 'craft', 1, 0, 1, 2), (7, 'craft', 2, 0, 2, 1), (8, 'craft', 2, 0, 1, 1),
  (9, 'event', 1, 0, 1, 2), (10, 'event', 2, 0, 3, 1), (11, 'adventure', 14, 0, 1, 2), (12, 'adventure', 14, 0, 2, 2),
  (13, 'adventure', 14, 0, 3, 1), (14, 'tile_group', 3, 0, 7, 1), (15, 'character', 7, 0, 1, 5), (16, 'boost', 0, 1, 6, 1),
  (17, 'craft', 3, 0, 11, 1);
-- Achievements: tiers of one order_id share a line; the login one counts days in a row; order 0 counts finished ones and
-- upgrades the house; an upgrade one counts boosts of its level.
INSERT INTO achievement VALUES
  (1, 1, 'Builder', 1, 'build', 'factory', 'build', 'Build a factory', 1, 1, 0, 2, 0, 0, '', '', '', 'cafe'),
  (2, 1, 'Builder', 2, 'build', 'factory', 'build', 'Build 2 factories', 1, 2, 0, 5, 0, 0, '', '', '', 'cafe'),
  (3, 2, 'Regular', 1, 'login', 'day', 'login', 'Play 2 days in a row', 1, 2, 0, 3, 0, 0, '', '', '', 'time'),
  (4, 3, 'Supplier', 1, 'finish', 'order_board', 'order', 'Fill 3 orders', 1, 3, 0, 3, 0, 0, '', '', '', 'orderboard_icon'),
  (5, 4, 'Trader', 1, 'sell', 'item', 'sell', 'Sell 10 items', 1, 10, 0, 2, 0, 0, '', '', '', 'coin'),
  (6, 0, 'Owner', 1, 'finish', 'achievement', 'house', 'Finish 3 achievements', 0, 3, 0, 0, 0, 0, '', '', '', 'house_section'),
  (7, 5, 'Booster', 1, 'upgrade', 'factory', 'upgrade', 'Boost a factory once', 0, 1, 1, 3, 0, 0, '', '', '', 'cafe');

-- Vehicles: the bus serves the bus stop and brings guests, the train serves the train station.
INSERT INTO vehicle VALUES (1, 'bus', 3, 'bus', 'vehicles', 'Vehicles/Bus'), (2, 'train', 5, 'train_icon', 'vehicles', 'Vehicles/Train');
INSERT INTO vehicle_rating VALUES (1, 1, 1, 120), (2, 1, 2, 90), (3, 2, 1, 0);
-- The train's rewards per cart, for a train of 3 carts (from level 3 the last cart may bring ice).
INSERT INTO fetcher_reward_chance VALUES (1, 5, 3, 1, 1, 5, 1, 1.0), (2, 5, 3, 2, 1, 6, 1, 1.0), (3, 5, 3, 3, 1, 7, 1, 1.0),
  (4, 5, 3, 3, 3, 10, 1, 0.5);

-- Resources, factories and their recipes and slots (the cafe's third slot is bought with gems; the dive center's too).
INSERT INTO resource_item VALUES (1, 7, 1, 2), (2, 8, 2, 2), (3, 19, 11, 2);
INSERT INTO item_craft_recipe VALUES (1, 3, 9, 60, 1, 3), (2, 4, 9, 120, 1, 5), (3, 12, 20, 60, 1, 3);
INSERT INTO factory_slot VALUES (1, 9, 1, 0), (2, 9, 2, 0), (3, 9, 3, 5), (4, 14, 1, 0), (5, 14, 2, 0), (6, 14, 3, 5),
  (7, 20, 1, 0), (8, 20, 2, 0), (9, 21, 1, 0), (10, 22, 1, 0);
INSERT INTO structure_boost VALUES (1, 9, 'speed_up', 3, 0.1, 1, 3);
INSERT INTO serving_spot_type VALUES (1, 4, 'fruit'), (2, 4, 'dessert');

-- Facility events and the guests they show; the dive center's adventures and what they may bring back (a one-item
-- dive always brings something).
INSERT INTO facility_event VALUES (1, 12, 'Bubble Party', 1, 'jacuzzi_1', 1, 60, 'coin', 50), (2, 12, 'Spa Night', 2, 'jacuzzi_1', 3, 120, 'gem', 2);
INSERT INTO facility_event_character VALUES (1, 1, 'characters', 'Characters/Tourist', 1), (2, 2, 'characters', 'Characters/Surfer', 1);
INSERT INTO adventure_config VALUES (1, 14, 1, 1.0, 1.0, 1.0, 120, 5), (2, 14, 2, 1.0, 1.2, 1.2, 180, 8), (3, 14, 3, 1.0, 1.2, 1.5, 240, 12);
INSERT INTO adventure_reward_chance VALUES (1, 14, 'all', 1, 5, 1, 3, 0.5), (2, 14, 'all', 1, 7, 1, 3, 0.5),
  (3, 14, 'all', 2, 5, 1, 3, 0.5), (4, 14, 'all', 2, 7, 1, 3, 0.3), (5, 14, 'all', 3, 5, 2, 3, 0.5), (6, 14, 'all', 3, 7, 1, 3, 0.4);

-- Characters: Donna is the worker the resort starts with; Sam can be bought; guests come by bus (rating of the stop),
-- the old pirate at most once at a time; the puppy lives in the pet house and wants coconuts; the dealer buys special wine.
INSERT INTO character (character_id, character_type, character_name, description, gender, unlock_level, unlock_structure_id,
  buy_coin, buy_gem, can_buy, icon_path, bundle_name, prefab_path, unlock_bus_stop_rating, stay_period, desire_structure_id,
  desire_item_id, cooldown_time, earn_item_id) VALUES
  (1, 'worker', 'Donna', 'Fixes and builds', 'female', 1, 0, 0, 0, 0, 'worker_large', 'characters', 'Characters/Donna', 0, 0, 0, 0, 0, 0),
  (2, 'worker', 'Sam', 'One more pair of hands', 'male', 2, 0, 1000, 0, 1, 'worker_large', 'characters', 'Characters/Sam', 0, 0, 0, 0, 0, 0),
  (3, 'other_character', 'Grandpa', 'Founded the resort', 'male', 1, 0, 0, 0, 0, 'person', 'characters', 'Characters/Grandpa', 0, 0, 0, 0, 0, 0),
  (4, 'guest', 'Tourist', 'Loves fruit', 'female', 1, 0, 0, 0, 0, 'person', 'characters', 'Characters/Tourist', 1, 300, 0, 0, 0, 0),
  (5, 'guest', 'Surfer', 'Hungry after the waves', 'male', 1, 0, 0, 0, 0, 'person', 'characters', 'Characters/Surfer', 2, 300, 0, 0, 0, 0),
  (6, 'unique_guest', 'Old Pirate', 'Brings his own rum', 'male', 2, 0, 0, 0, 0, 'person', 'characters', 'Characters/OldPirate', 0, 600, 0, 0, 0, 8),
  (7, 'pet', 'Puppy', 'Digs up chests', 'male', 2, 13, 0, 10, 1, 'animal_icon', 'characters', 'Characters/Puppy', 0, 0, 13, 2, 120, 0),
  (8, 'special_wine_dealer', 'Wine Dealer', 'Buys special wine', 'male', 3, 17, 0, 0, 0, 'person', 'characters', 'Characters/Dealer', 0, 0, 0, 0, 0, 0);
INSERT INTO pet_reward_chance VALUES (1, 7, 'item', 5, 1, 0.5), (2, 7, 'item', 6, 1, 0.5);
INSERT INTO dialog_group VALUES (1);
INSERT INTO dialog VALUES (1, 1, 1, 3, 'talk', 'Welcome to the resort!'), (2, 1, 2, 1, 'wave', 'Let''s get to work.');

-- Special wine: the pirate's rum, coconut and ice make Coconut Rum (the name the special-wine tutorial looks for) in the
-- winery's four slots; the dealer haggles over it (he takes two rounds, a third makes him leave) and says one of the bubbles.
INSERT INTO special_wine_craft_config VALUES (8, 120);
INSERT INTO special_wine_item_config VALUES (9, 8, 1, 0.6, 0.0, 0.3, 0.1, 0.1, 0.2);
INSERT INTO special_wine_item_requirement VALUES (1, 9, 2, 1, 0), (2, 9, 10, 1, 0), (3, 9, 8, 1, 1);
INSERT INTO special_wine_ingredient VALUES (1, 15, 1, 'unique_guest'), (2, 15, 2, 'raw'), (3, 15, 3, 'raw'), (4, 15, 4, 'crafted');
INSERT INTO special_wine_haggle VALUES (1, 8, 1, 0.0, 'coin', 0, 0.0, 0), (2, 8, 2, 0.0, 'coin', 0, 0.5, 0), (3, 8, 3, 1.2, 'gem', 0, 0.5, 0);
INSERT INTO bubble (bubble_id, character_id, bubble_type, text, text_type, animation_type, action_type, haggle) VALUES
  (1, 8, 'special_wine_dealer_bubble', 'Show me what you have.', 'bubble', 'talk', 'idle', 0),
  (2, 8, 'special_wine_dealer_bubble', 'Hmm, let me think...', 'bubble', 'think', 'thinking', 0),
  (3, 8, 'special_wine_dealer_bubble', 'Deal!', 'bubble', 'happy', 'deal', 0),
  (4, 8, 'special_wine_dealer_bubble', 'Too much. Goodbye!', 'bubble', 'angry', 'haggle_fail', 0),
  (5, 8, 'special_wine_dealer_bubble', 'Fine, a little more.', 'bubble', 'talk', 'haggle_success', 1),
  (6, 8, 'special_wine_dealer_bubble', 'You drive a hard bargain.', 'bubble', 'talk', 'haggle_success', 2),
  (7, 8, 'special_wine_dealer_bubble', 'My last offer.', 'bubble', 'talk', 'haggle_success', 3),
  (8, 8, 'special_wine_dealer_bubble', 'Take it or leave it.', 'bubble', 'talk', 'haggle_success', 4);

-- The opening (first in the list): the camera follows the first bus (no dialog), Grandpa greets, the house and the storage
-- are mended; from level 2 the bus stop is mended and the guests' first bus comes, the first guest is served, barley is
-- harvested and sold, something is built, the windmill grinds flour that is sold, a chicken is kept and a second dining
-- spot is built. A checkpoint saves the steps before it.
INSERT INTO tutorial_dialog VALUES
  ('SpawnInitBus1', '', 1, 0, '', '', 0, 0),
  ('Greeting1', 'SpawnInitBus1', 1, 3, 'wave', 'Welcome to the resort! The storm left it in a sorry state.', 0, 0),
  ('RepairHouse1', 'Greeting1', 1, 3, 'talk', 'Tap the <<house>> to repair it.', 0, 0),
  ('FinishRepairHouse1', 'RepairHouse1', 1, 1, 'happy', 'A roof over our heads again!', 1, 0),
  ('RepairStorage1', 'FinishRepairHouse1', 1, 3, 'talk', 'Now the <<storage>>: tap it to repair it.', 1, 0),
  ('RepairBusStop1', 'RepairStorage1', 2, 3, 'talk', 'Guests come by bus. Repair the <<bus stop>>.', 0, 0),
  ('SpawnGuestBus1', 'RepairBusStop1', 2, 0, '', '', 0, 0),
  ('BusArrived1', 'SpawnGuestBus1', 2, 1, 'wave', 'Our first guests!', 0, 0),
  ('PanToServingSpot1', 'BusArrived1', 2, 3, 'talk', 'They will be hungry: the <<Private Dining>> serves them.', 0, 1),
  ('OpenServingSpot1', 'PanToServingSpot1', 2, 3, 'talk', 'Tap the <<Private Dining>> to see what the guest wants.', 0, 0),
  ('Serve1', 'OpenServingSpot1', 2, 3, 'talk', 'Serve the guest what she asks for.', 0, 0),
  ('GuestServed1', 'Serve1', 2, 1, 'happy', 'A happy guest pays well!', 0, 0),
  ('SearchResource1', 'GuestServed1', 2, 3, 'talk', 'Tap the <<Barley Plot>> to harvest it.', 0, 0),
  ('OpenSellResource1', 'SearchResource1', 2, 3, 'talk', 'The <<order board>> buys what we grow.', 0, 0),
  ('SellResource1', 'OpenSellResource1', 2, 1, 'talk', 'Fill an order and send it off.', 0, 0),
  ('BuildButton1', 'SellResource1', 2, 3, 'talk', 'Let''s build! Tap the <<build>> button.', 0, 0),
  ('BuildPanel1', 'BuildButton1', 2, 3, 'talk', 'Drag a building onto your land.', 0, 0),
  ('ConfirmBuild1', 'BuildPanel1', 2, 1, 'talk', 'Confirm the place and it goes up.', 0, 0),
  ('FinishBuild1', 'ConfirmBuild1', 2, 1, 'happy', 'Built! Tap it to finish.', 0, 0),
  ('OpenFactory1', 'FinishBuild1', 2, 3, 'talk', 'Now open the <<Windmill>>.', 0, 0),
  ('Craft1', 'OpenFactory1', 2, 3, 'talk', 'Drag the <<flour>> into a slot.', 0, 0),
  ('RushCraft1', 'Craft1', 2, 3, 'talk', 'No need to wait this time: rush it.', 0, 0),
  ('CollectCrafted1', 'RushCraft1', 2, 1, 'happy', 'Tap the <<Windmill>> to collect the flour.', 0, 0),
  ('OpenSellCrafted1', 'CollectCrafted1', 2, 3, 'talk', 'Crafted goods fetch more at the <<order board>>.', 1, 1),
  ('BuildChickenButton1', 'OpenSellCrafted1', 2, 3, 'talk', 'Let''s keep chickens. Tap the <<build>> button.', 0, 0),
  ('BuildChickenPanel1', 'BuildChickenButton1', 2, 3, 'talk', 'Drag the <<Chicken>> onto your land.', 0, 0),
  ('OpenFeedMaker1', 'BuildChickenPanel1', 2, 1, 'talk', 'Chickens eat what the <<Feed Maker>> makes.', 1, 1),
  ('BuildServingSpotButton1', 'OpenFeedMaker1', 2, 3, 'talk', 'More guests need more tables. Tap the <<build>> button.', 0, 0),
  ('BuildServingSpotTab1', 'BuildServingSpotButton1', 2, 3, 'talk', 'Open the <<dining>> tab.', 0, 0),
  ('BuildServingSpotPanel1', 'BuildServingSpotTab1', 2, 3, 'talk', 'Drag a <<Private Dining>> onto your land.', 1, 1);

-- The special-wine tutorial (from level 3; group B of the A/B test skips it on its first launch).
INSERT INTO tutorial_dialog VALUES
  ('SpecialWineFactory1', '', 3, 3, 'talk', 'Grandpa''s old <<winery>> is on the new land.', 1, 0),
  ('RepairSpecialWineFactory1', 'SpecialWineFactory1', 3, 1, 'talk', 'Let''s repair the winery.', 0, 0),
  ('FinishRepairSpecialWineFactory1', 'RepairSpecialWineFactory1', 3, 3, 'happy', 'It works again!', 1, 0),
  ('OpenSpecialWinePanel1', 'FinishRepairSpecialWineFactory1', 3, 3, 'talk', 'Open the winery.', 0, 0),
  ('DragCoconut1', 'OpenSpecialWinePanel1', 3, 3, 'talk', 'Drag a coconut into the first slot.', 0, 0),
  ('DragIce1', 'DragCoconut1', 3, 3, 'talk', 'Now some ice.', 0, 0),
  ('DragRum1', 'DragIce1', 3, 3, 'talk', 'And the pirate''s rum.', 0, 0),
  ('CraftSpecialWine1', 'DragRum1', 3, 3, 'talk', 'Blend them!', 0, 0),
  ('FinishCraftSpecialWine1', 'CraftSpecialWine1', 3, 3, 'happy', 'Our first Coconut Rum.', 1, 0),
  ('FinishCraftSpecialWine2', 'FinishCraftSpecialWine1', 3, 3, 'talk', 'The dealer will want it.', 1, 1);

-- In-app products of the buy center.
INSERT INTO iap_product VALUES (1, 'coin', 'Bag of Coins', 1000, '', '1000 coins', 'brinetor.coin.1000', 0.99, 'coin'),
  (2, 'coin', 'Chest of Coins', 6000, '+20%', '6000 coins', 'brinetor.coin.6000', 4.99, 'coin'),
  (3, 'gem', 'Handful of Gems', 50, '', '50 gems', 'brinetor.gem.50', 0.99, 'gem'),
  (4, 'gem', 'Pile of Gems', 300, '+20%', '300 gems', 'brinetor.gem.300', 4.99, 'buygems');

-- Structures placed on land not yet unlocked; land 1's are the start: storage and bus stop broken (they have repair rows),
-- and the barley plot, windmill and feed maker that the tutorial names.
INSERT INTO locked_user_structure VALUES
  (1, 1, 1, 28, 18, 0, 1), (2, 2, 1, 32, 22, 0, 1), (3, 3, 1, 36, 16, 0, 1), (4, 4, 1, 26, 24, 0, 1), (5, 5, 1, 22, 14, 0, 1),
  (6, 6, 1, 30, 26, 0, 1), (7, 7, 1, 36, 24, 0, 1), (8, 9, 1, 22, 22, 0, 1), (9, 10, 1, 34, 28, 0, 1),
  (10, 8, 1, 50, 18, 0, 2), (11, 10, 1, 52, 24, 90, 2),
  (12, 15, 1, 28, 40, 0, 3), (13, 16, 1, 32, 40, 0, 3), (14, 17, 1, 30, 44, 0, 3), (15, 14, 1, 26, 44, 0, 3),
  (16, 10, 1, 50, 42, 0, 4), (17, 12, 1, 46, 22, 0, 2),
  (18, 19, 1, 40, 22, 0, 1), (19, 20, 1, 26, 30, 0, 1), (20, 21, 1, 20, 28, 0, 1);
